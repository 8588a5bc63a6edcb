/*
 * Keeps HTTP functions in a dictionary keyed by name and runs one by name, returning its
 * XDocument, or null when the name is unknown. addFunctions keeps the first function registered
 * under a name and ignores later ones with the same name.
 */
using System.Collections.Generic;
using System.Linq;
using MireTra.Native.Net.Functions;
using System.Xml.Linq;
using MireTra.Native.Branding;
using MireTra.Agnostic.Proc;

namespace MireTra.Native.Net.Functions.Base {
    public class FAHTTP_FunctionManager {
        public void addFunctions(params FAHTTP_Function[] func) {
            foreach (FAHTTP_Function f in func) {
                if (!(contains(f.getName()))) {
                    dFuncs.Add(f.getName(), f);
                }
            }
        }

        /// <summary>
        /// A function that needs no task handler receives tNull instead of the caller's handler.
        /// One that also needs no arguments gets null for args.
        /// </summary>
        public XDocument execute(string sFuncName, bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args) {
            FAStackLogger.testStack();
            if (dFuncs.ContainsKey(sFuncName)) {
                FAHTTP_Function f = dFuncs[sFuncName];
                if (!(f.requiresInArgs()) && !(f.requiresTaskHandler())) {
                    return f.execute(bHTML, ref tNull, null);
                }
                else if (!(f.requiresTaskHandler())) {
                    return f.execute(bHTML, ref tNull, args);
                }
                return f.execute(bHTML, ref t, args);
            }
            return null;
        }

        /// <summary>
        /// This overload has no handler, so even functions that require one receive tNull.
        /// </summary>
        public XDocument execute(string sFuncName, bool bHTML, params object[] args) {
            return execute(sFuncName, bHTML, ref tNull, args);
        }

        public FAHTTP_Function[] getAllFunctions() {
            return dFuncs.Values.ToArray<FAHTTP_Function>();
        }

        public bool contains(string sFuncName) {
            return dFuncs.ContainsKey(sFuncName);
        }

        private Dictionary<string, FAHTTP_Function> dFuncs = new Dictionary<string, FAHTTP_Function>();
        /// <summary>
        /// Starts as null and is only passed by ref where the caller's handler is not wanted.
        /// </summary>
        private FATaskHandler_Flavour_Interface tNull;
    }
}
