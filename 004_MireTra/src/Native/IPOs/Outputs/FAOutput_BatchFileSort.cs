using MireTra.Native.Variables;
using System;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Agnostic;
using System.Xml.Linq;

/// <summary>
/// Defines the <see cref="MireTra.Native.IPOs.Outputs" />.
/// </summary>
namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Defines the <see cref="FAOutput_BatchFileSort" />.
    /// </summary>
    public class FAOutput_BatchFileSort : FAOutput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_BatchFileSort"/> class.
        /// </summary>
        /// <param name="name">The name<see cref="string"/>.</param>
        /// <param name="t">The t<see cref="FATask"/>.</param>
        /// <param name="iFileLimit">The iFileLimit<see cref="int"/>.</param>
        public FAOutput_BatchFileSort(string name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, "", t, iFileLimit)
        {
            // Only batch files match; setFileMatch is used here instead of adding to the inherited
            // matches.
            setFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.AND));
            // Batch members are ordered by the variable named here, the receive order, ascending.
            setAppliedVariable(LANG.func_var_batch_order_by_variable, LANG.func_var_int_file_order_received, FAVariableType.STRING);
            setAppliedVariable(LANG.func_var_batch_order_ascending, "true", FAVariableType.BOOL);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_BatchFileSort"/> class.
        /// </summary>
        /// <param name="e">The e<see cref="XElement"/>.</param>
        public FAOutput_BatchFileSort(XElement e) : base(e)
        {
        }


    }
}
