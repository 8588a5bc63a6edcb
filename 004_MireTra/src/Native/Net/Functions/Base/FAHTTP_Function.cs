/*
 * Abstract base for named HTTP functions. Each instance takes its name, friendly name, description
 * and parameter text from the language table, records a function type, and can hold a cached
 * XDocument with a last-run time. Subclasses implement execute. The Once and Conditional Cached
 * bases call canRun to decide whether to rebuild the cache through setDocument, then return a copy
 * through getDocument. manPage builds a help document from the stored strings, as XHTML or as
 * localized XML. FAHTTP_Conditional_Cached_Function also runs again when the HTML flag or the
 * argument array differs from the previous call.
 */
using System;
using MireTra.Native.Branding;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Native.Tasks;

namespace MireTra.Native.Net.Functions.Base
{
    public abstract class FAHTTP_Function
    {
        // private
        private FAFunctionType fType;
        private String sFunctionName = "";
        private String sFunctionFriendlyName = "";
        private String sFunctionDescription = "";
        private String sFunctionParameters = "";
        private DateTime dtLastRun;
        /// <summary>
        /// Stays -1 unless setCacheRefresh runs on a Cached or ConditionalCached type; canRun adds
        /// it to the last-run time.
        /// </summary>
        private int iCacheRefresh = -1;
        /// <summary>
        /// Null until the first setDocument; canRun treats null as a reason to run, and getDocument
        /// copies it on every read.
        /// </summary>
        private XDocument xCache;
        private Boolean bUsesInParams;
        private Boolean bUsesTaskHandler;


        // protected

        // public
        public abstract XDocument execute(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args);

        public FAHTTP_Function(String sName, FAFunctionType t)
        {
            populateStrings(sName);
            setType(t);
        }

        public FAHTTP_Function(String sName, FAFunctionType t, int iRefreshSeconds)
        {
            populateStrings(sName);
            setType(t); 
            // Backdates the last run by one refresh period so the first canRun already finds it
            // expired: with 10 seconds at 12:00:00 the last run becomes 11:59:50, and 11:59:50
            // plus 10 is not later than now.
            setLastRun(DateTime.UtcNow.Subtract(new TimeSpan(0, 0, iRefreshSeconds)));
            // Must follow setType, since setCacheRefresh ignores the value unless the type is
            // already Cached or ConditionalCached.
            setCacheRefresh(iRefreshSeconds);
        }

        public void setRequiresInArgs(Boolean p)
        {
            bUsesInParams = p;
        }

        public Boolean requiresInArgs()
        {
            return bUsesInParams;
        }

        public void setRequiresTaskHandler(Boolean p)
        {
            bUsesTaskHandler = p;
        }

        public Boolean requiresTaskHandler()
        {
            return bUsesTaskHandler;
        }

        public void setDocument(XDocument x)
        {
            xCache = x;
        }

        /// <summary>
        /// The XDocument copy constructor makes a deep copy, so callers can change the returned
        /// document without touching the cache.
        /// </summary>
        public XDocument getDocument()
        {
            return new XDocument(xCache);
        }

        protected Boolean isCacheNull()
        {
            return xCache == null;
        }

        public void setLastRun(DateTime t)
        {
            dtLastRun = t;
        }

        public DateTime getLastRun()
        {
            return dtLastRun;
        }

        public void setCacheRefresh(int iSeconds)
        {
            if (getType() == FAFunctionType.Cached || getType() == FAFunctionType.ConditionalCached)
            {
                iCacheRefresh = iSeconds;
            }
        }

        public int getCacheRefresh()
        {
            return iCacheRefresh;
        }

        public void setType(FAFunctionType t)
        {
            fType = t;
        }

        public FAFunctionType getType()
        {
            return fType;
        }

        public void setName(String n)
        {
            sFunctionName = n;
        }

        public String getName()
        {
            return sFunctionName;
        }

        public void setFriendlyName(String n)
        {
            sFunctionFriendlyName = n;
        }

        public String getFriendlyName()
        {
            return sFunctionFriendlyName;
        }

        public void setDescription(String n)
        {
            sFunctionDescription = n;
        }

        public String getDescription()
        {
            return sFunctionDescription;
        }

        public void setParameters(String n)
        {
            sFunctionParameters = n;
        }


        public String getParamters()
        {
            return sFunctionParameters;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when the language table lacks sName, so construction
        /// fails for an unknown key; the description and parameter texts come from the keys sName
        /// plus _desc and sName plus _params.
        /// </summary>
        protected void populateStrings(String sName)
        {
            if (Languages.parameterExists(sName))
            {
                setName(sName);
                setFriendlyName(Languages.getText(sName));
                setDescription(Languages.getText(sName + "_desc"));
                setParameters(Languages.getText(sName + "_params"));
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a help document: an XHTML fragment under body when bXHTMLOutput is set, otherwise
        /// localized XML elements; a function with an empty name gets the man function's own help
        /// instead.
        /// </summary>
        public XDocument manPage(Boolean bXHTMLOutput)
        {
            XDocument output = new XDocument();
            XElement result = new XElement(bXHTMLOutput ? "body" : Languages.getTextLower(LANG.http_noun_result));
            String sNoun = Languages.getText(LANG.http_func_man);
            // The name attribute holds the man function's text, not this function's name.
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sNoun));

            if (sFunctionName != null && sFunctionName.Length > 0)
            {
                if (bXHTMLOutput)
                {
                    // These replace the two-character sequences backslash-n and backslash-r, not
                    // real line breaks; the XML branch keeps the description unchanged.
                    String sDesc = getDescription().Replace("\\n", ""); // remove escaped newline chars
                    sDesc = sDesc.Replace("\\r", ""); // and return chars
                    result.Add(new XElement("h2", sFunctionName),
                                  new XElement("h3", getFriendlyName()),
                                  new XElement("h3", Languages.getText(LANG.http_noun_params)),
                                  new XElement("p", getParamters()),
                                  new XElement("h3", Languages.getText(LANG.http_noun_desc)),
                                  new XElement("p", sDesc),
                                  new XElement("hr"));
                }
                else
                {
                    XElement function = new XElement(Languages.getText(LANG.http_noun_func),
                        new XElement(Languages.getText(LANG.http_noun_func) + Languages.getText(LANG.http_noun_name), sFunctionName),
                        new XElement(Languages.getText(LANG.http_noun_name), getFriendlyName()),
                        new XElement(Languages.getText(LANG.http_noun_params), getParamters()),
                        new XElement(Languages.getText(LANG.http_noun_desc), getDescription())
                        );
                    result.Add(function);
                }
            }
            else
            {
                // The fallback uses the man function's key itself: its translation goes in h2 and
                // the raw key in h3, the reverse of the named branch.
                String sName = LANG.http_func_man;
                String sParams = Languages.getText(sName + "_params");
                String sDescription = Languages.getText(sName + "_desc");

                if (sName != null)
                {
                    if (bXHTMLOutput)
                    {
                        result.Add(new XElement("h2", Languages.getText(sName)),
                            new XElement("h3", sName),
                            new XElement("h3", Languages.getText(LANG.http_noun_params)),
                            new XElement("p", sParams),
                            new XElement("h3", Languages.getText(LANG.http_noun_desc)),
                            new XElement("p", sDescription),
                            new XElement("hr"));
                    }
                    else
                    {
                        XElement function = new XElement(Languages.getText(LANG.http_noun_func),
                            new XElement(Languages.getText(LANG.http_noun_func) + Languages.getText(LANG.http_noun_name), Languages.getText(sName)),
                            new XElement(Languages.getText(LANG.http_noun_name), sName),
                            new XElement(Languages.getText(LANG.http_noun_params), sParams),
                            new XElement(Languages.getText(LANG.http_noun_desc), sDescription)
                            );
                        result.Add(function);
                    }
                }
            }
            output.Add(result);
            return output;
        }

        /// <summary>
        /// Decides whether a subclass rebuilds its cache. Once runs only while nothing is cached;
        /// Cached and ConditionalCached run when nothing is cached or the refresh period has
        /// passed; every other type runs every time.
        /// </summary>
        protected Boolean canRun()
        {
            switch (getType())
            {
                case FAFunctionType.Once:
                    {
                        if (xCache == null)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case FAFunctionType.Cached:
                case FAFunctionType.ConditionalCached:
                    {
                        if (xCache == null || getLastRun().AddSeconds(getCacheRefresh()) <= DateTime.UtcNow)
                        {
                            // Stamping the time here means canRun changes state. With a 10-second
                            // refresh and a run at 12:00:00, a check at 12:00:07 returns false,
                            // while one at 12:00:10 returns true and restarts the period from
                            // 12:00:10.
                            setLastRun(DateTime.UtcNow);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        public override String ToString()
        {
            return getName();
        }
    }

    public abstract class FAHTTP_Conditional_Cached_Function : FAHTTP_Function
    {
        // private
        private Object[] lastArgs;
        private Boolean bLastHTML;

        // protected
        protected abstract XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args);

        // public
        public FAHTTP_Conditional_Cached_Function(String sName, int iSecondsRefresh) : base(sName, FAFunctionType.ConditionalCached, iSecondsRefresh)
        {
        }

        private Boolean htmlDiffers(Boolean bNew)
        {
            return !(bNew == bLastHTML);
        }

        /// <summary>
        /// Compares two arrays element by element as strings, recursing when both elements are
        /// string arrays; unequal lengths, or any element that is neither a string nor a string
        /// array, count as different. Example: {"a", {"b"}} against {"a", {"b"}} gives false, and
        /// against {"a", {"c"}} gives true.
        /// </summary>
        public static Boolean arrayDiffer(Object[] a, Object[] b)
        {
            if (a.Length != b.Length)
                return true;
            int i = 0;
            foreach (Object o in a)
            {
                try
                {
                    String s1 = (String)o;
                    // If this cast fails, i has already advanced, but the String[] cast of o in
                    // the catch then fails too, so the pair counts as different.
                    String s2 = (String)b[i++];
                    if (s1 != s2)
                    {
                        return true;
                    }
                }
                catch
                {
                    try
                    {
                        String[] ss1 = (String[])o;
                        String[] ss2 = (String[])b[i++];
                        if (arrayDiffer(ss1, ss2))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static Boolean argsDiffer(Object[] args, Object[] last)
        {      
            // Two null arrays count as equal and exactly one null counts as different, so
            // arrayDiffer only ever receives two arrays from here.
            if (args == null && last == null)
            {
                return false;
            }
            else if (args == null || last == null)
            {
                return true;
            }

            // OK at this stage, we know they're both not null
            return arrayDiffer(args, last);
        }

        public override XDocument execute(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {           
            // Short-circuit order matters. When canRun returns true it has already restamped the
            // last-run time, but a rerun forced only by a new HTML flag or new arguments leaves
            // the refresh period where it was.
            if (canRun() || htmlDiffers(bHTML) || argsDiffer(args, lastArgs))
            {
                setDocument(customFunction(bHTML, ref t, args));           
            }
            // Recorded after every call, cache hits included, so the next call is compared with
            // the latest request.
            lastArgs = args;
            bLastHTML = bHTML;
            return getDocument();
            
        }
    }
}
