/*
 * Pairs a variable store with an optional file log. Every logging member does nothing when no log
 * exists, and the constructors record the log id, log path and a file-logging flag as variables in
 * the store. The XElement constructor imports variables first and builds a log only when that
 * file-logging variable is present and true. The flag written by storeDetails therefore decides
 * whether a log is made from those variables. The variable members pass through to the private
 * FAVariableDB, with setVariable built from the overridable deleteVariable and addVariable, while
 * the marker-character members act on FAVariableDB itself.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Native.Variables;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Error;

namespace MireTra.Native.Inheretance
{
    public class FAVariable_Log
    {
        /// <summary>
        /// Store behind all the variable members; it also holds the log details written by
        /// storeDetails.
        /// </summary>
        private FAVariableDB fVar = new FAVariableDB();
        /// <summary>
        /// Stays null when file logging is off; every logging member checks it before use.
        /// </summary>
        private FALog        fLog;

        /// <summary>
        /// Creates the log with the given id only when file logging is on, but stores the id, path
        /// and flag either way, so getID can still return the id without a log.
        /// </summary>
        public FAVariable_Log(  string        id
                              , string        sLogBase
                              , string        sType
                              , bool          bEnableFileLogging = true)
        {
            if (bEnableFileLogging)
                fLog = new FALog(id, sLogBase, sType);
            storeDetails(id, sLogBase, bEnableFileLogging);
        }

        public FAVariable_Log(  string        sLogBase
                              , string        sType
                              , bool          bEnableFileLogging = true)
        {
            if (bEnableFileLogging)
                fLog = new FALog(sLogBase, sType);
            // Without a log no id is made there, so one is stored here; with a log, an empty id is
            // not stored, so any log id variable is left as it was.
            storeDetails(bEnableFileLogging ? "" : sType + "_" + new MireTra.Agnostic.ID.FAID().ToString(), sLogBase, bEnableFileLogging);
        }

        /// <summary>
        /// Always creates a log from the type alone and copies its id and base path into the
        /// variables, storing the file-logging flag as false.
        /// </summary>
        public FAVariable_Log(string sType)
        {
            fLog = new FALog(sType);
            storeDetails(fLog.getID(), fLog.getLogBasePath(), false);
        }

        /// <summary>
        /// Stores no details itself, so without a log getID relies on a log id among the imported
        /// variables.
        /// </summary>
        public FAVariable_Log(XElement e, string sType="")
        {
            importVariables(e);
            if (  hasVariable(LANG.func_var_bool_file_logging)
               && getVariableByName(LANG.func_var_bool_file_logging).getValueAsBool())
                fLog = new FALog(e, sType);
        }

        #region Logging 

        public void trivial(string message)                                   
        { if (fLog != null) fLog.trivial(message); }

        public void trivial(string message, params string[] args)             
        { if (fLog != null) fLog.trivial(message, args); }

        public void information(string message)                               
        { if (fLog != null) fLog.information(message); }

        public void information(string message, params string[] args)         
        { if (fLog != null) fLog.information(message, args); }

        public void important(string message)                                 
        { if (fLog != null) fLog.important(message); }

        public void important(string message, params string[] args)           
        { if (fLog != null) fLog.important(message, args); }

        public void warning(string message)                                   
        { if (fLog != null) fLog.warning(message); }

        public void warning(string message, params string[] args)             
        { if (fLog != null) fLog.warning(message, args); }

        public void error(string message)                                     
        { if (fLog != null) fLog.error(message); }

        public void error(string message, params string[] args)               
        { if (fLog != null) fLog.error(message, args); }

        public void development(string message, params string[] args)         
        { if (fLog != null) fLog.development(message, args); }

        public void development(string message)                               
        { if (fLog != null) fLog.development(message); }

        public void deleteCache()                                             
        { if (fLog != null) fLog.deleteCache(false); }

        /// <summary>
        /// Prefers the log's id; without a log it returns the stored log id variable, or an empty
        /// string when none is stored.
        /// </summary>
        public string getID()                                                 
        { if (fLog != null) return fLog.getID(); return hasVariable(LANG.func_var_log_id) ? getVariableByName(LANG.func_var_log_id).getValue() : ""; }

        public string getType()                                               
        { if (fLog != null) return fLog.getType(); return ""; }

        public string getBasePath()                                           
        { if (fLog != null) return fLog.getBasePath(); return ""; }

        public void setMinimumLoggingLevel(LogPriority p)
        { if (fLog != null) fLog.setMinimumLoggingLevel(p); }

        /// <summary>
        /// Returns null without a log, while getLogLines returns an empty array, so callers check
        /// the two differently.
        /// </summary>
        public XElement getLog(int iLinesFromBottom = -1, params LogPriority[] importance)
        { if (fLog != null) return fLog.getLog(iLinesFromBottom, importance); return null; }

        public FALogLine[] getLogLines()
        { if (fLog != null) return fLog.getLogLines(); return new FALogLine[0]; }

        public void disableAndCleanUp()
        { if (fLog != null) fLog.disableAndCleanUp(); }

        public void appendLogLines(FALogLine[] ls)
        { if (fLog != null) fLog.appendLogLines(ls); }

        /// <summary>
        /// An empty id is skipped so that it does not overwrite a stored one; the path and flag are
        /// always replaced, because setVariable deletes the name before adding it.
        /// </summary>
        private void storeDetails(string id, string log, bool bEnableFileLogging)
        {
            if (id != "")
                setVariable(LANG.func_var_log_id, id, FAVariableType.STRING);
            setVariable(LANG.func_var_log_path, log, FAVariableType.STRING);
            setVariable(LANG.func_var_bool_file_logging, bEnableFileLogging, FAVariableType.BOOL);
        }

        #endregion

        #region Variable handler

        /// <summary>
        /// These call static members of FAVariableDB, so a change acts on FAVariableDB as a type
        /// rather than only on this object's store.
        /// </summary>
        public string getVariableCharacter()                           { return FAVariableDB.getVariableCharacter(); }
        public void setVariableCharacter(string sV)                    { FAVariableDB.setVariableCharacter(sV); }
        public string getHourCharacter()                               { return FAVariableDB.getHourCharacter(); }
        public string getMinuteCharacter()                             { return FAVariableDB.getMinuteCharacter(); }
        public string getSecondCharacter()                             { return FAVariableDB.getSecondCharacter(); }
        public string getMilliSecondCharacter()                        { return FAVariableDB.getMilliSecondCharacter(); }
        public string getShortYearCharacter()                          { return FAVariableDB.getShortYearCharacter(); }
        public string getLongtYearCharacter()                          { return FAVariableDB.getLongYearCharacter(); }
        public string getMonthCharacter()                              { return FAVariableDB.getMonthCharacter(); }
        public string getDayCharacter()                                { return FAVariableDB.getDayCharacter(); }
        public void setHourCharacter(string c)                         { FAVariableDB.setHourCharacter(c); }
        public void setMinuteCharacter(string c)                       { FAVariableDB.setMinuteCharacter(c); }
        public void setSecondCharacter(string c)                       { FAVariableDB.setSecondCharacter(c); }
        public void setMilliSecondCharacter(string c)                  { FAVariableDB.setMilliSecondCharacter(c); }
        public void setShortYearCharacter(string c)                    { FAVariableDB.setShortYearCharacter(c); }
        public void setLongYearCharacter(string c)                     { FAVariableDB.setLongYearCharacter(c); }
        public void setMonthCharacter(string c)                        { FAVariableDB.setMonthCharacter(c); }
        public void setDayCharacter(string c)                          { FAVariableDB.setDayCharacter(c); }

        public virtual void clearVariables()                           { fVar.clearVariables(); }
        public virtual bool hasVariable(string sVarName)               { return fVar.hasVariable(sVarName); }
        public virtual int getVariableCount()                          { return fVar.getVariableCount(); }
        public FAVariable getVariableByName(string sVarName)           { return fVar.getVariableByName(sVarName); }
        
        public FAVariable getVariableSafe(string sVarName, FAVariableType t)
        { return fVar.getVariableSafe(sVarName, t); }
        
        public FAVariable getProcessedVariableByName(string sVarName)  { return fVar.getProcessedVariableByName(sVarName); }
        public string tryToGetVariableValue(string sVarName)           { return fVar.getVariable(sVarName); }
        public string getVariable(int index)                           { return (string)fVar.getVariable(index); }
        
        /// <summary>
        /// A null variable throws FAError_ParamCannotBeEmpty instead of being skipped.
        /// </summary>
        public virtual void setVariable(FAVariable v)
        {
            if (v != null)
                setVariable(v.getName(), v.getValue(), v.getType());
            else
                throw new FAError_ParamCannotBeEmpty(Languages.getText(LANG.func_noun_variable));
        }
        
        /// <summary>
        /// Deletes the name before adding it, while addVariable alone deletes nothing. Both steps
        /// are virtual, so subclass overrides apply here too.
        /// </summary>
        public virtual void setVariable<T>(string sName, T sVal, FAVariableType vType)
        {
            deleteVariable(sName);
            addVariable<T>(sName, sVal, vType);
        }
        
        /// <summary>
        /// Virtual and called from the XElement constructor, so a subclass override runs before
        /// that subclass's own constructor body.
        /// </summary>
        public virtual void importVariables(XElement e)
        { fVar.importAllVariablesFromXML(e); }

        public XElement exportVariables()
        { return fVar.exportVariablesToXML(); }
        
        public virtual void addVariable(FAVariable v)
        { addVariable(v.getName(), v.getValue(), v.getType()); }
        
        public virtual void addVariable<T>(string sName, T sVal, FAVariableType vType)
        { fVar.addVariable<T>(sName, sVal, vType); }
        
        public virtual void deleteVariable(string sName)
        { fVar.deleteVariable(sName); }

        public FAVariable[] getAllVariablesWithName(string sName)            
        { return fVar.getAllVariablesWithName(sName); }

        public FAVariable[] getAllProcessedVariablesWithName(string sName)   
        { return fVar.getAllProcessedVariableByName(sName); }
        
        public string populateStringWithVariables(string sVal)                
        { return fVar.populateStringWithVariables(sVal); }

        public string populateStringWithVariables(string sVal, DateTime n)    
        { return fVar.populateStringWithVariables(sVal, n); }
        #endregion
    }
}
