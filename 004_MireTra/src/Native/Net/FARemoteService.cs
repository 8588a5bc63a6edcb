/*
 * Runs a service that answers HTTP URL commands with XML or XHTML documents, sending each command
 * to a built-in handler here or to a loaded function template. OnStart loads the settings file,
 * starts the inherited listener on a configured or walked port, and leaves the start of the task
 * handler to a one-shot timer that retries up to three times. Each request passes through
 * ListenerCallback, then processCallBack, which splits the URL into a function name and arguments,
 * then parseFunction, which lets only one request use the parser at a time. Failures on any path
 * end up in static error text and a static starting state, read back through getError and
 * getState. The batch, log and config handlers read XML request bodies and look up tasks by name
 * in the shared task handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq; // don't forget to add reference for this namespace
using System.Threading;
using System.Collections.Specialized;
using NameValueCollection = System.Collections.Specialized.NameValueCollection;
using System.IO; // for reading StreamRead to end
using System.Management;

using MireTra.Agnostic.Net;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Branding;

using MireTra.Native.Tasks;
using MireTra.Native.Net;
using MireTra.Native.IPOs;
using MireTra.Native.Net.Functions.Templates;
using MireTra.Native.Branding;
using MireTra.Native.ImportExport;
using MireTra.Native.Utility;
using MireTra.Native.Net.Functions;

using MireTra.Agnostic.ID;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Licensing;

namespace MireTra.Native.Net
{
  public class FARemoteService : FANativeHTTPListener
  {
    #region Members

    /// <summary>
    /// Static, so every instance and the static error helpers share one task handler wrapper. Each
    /// constructor call replaces it.
    /// </summary>
    private static FATaskHandler_Flavour_Interface faTasks = null;

    /// <summary>
    /// One-shot timer, re-armed by startTimers after each tick, so together they give an hourly
    /// save of the settings file.
    /// </summary>
    private Timer tSaver; // save settings every hour
    /// <summary>
    /// One-shot timer. Its first tick comes after iDailyInterval (five minutes). dailyElapsed then
    /// sets a 24-hour interval and re-arms it.
    /// </summary>
    private Timer tDaily; // execute every day (if service running over a day)
    /// <summary>
    /// Non-null only while a listener restart is pending. executeRestartTimer clears it when it
    /// fires.
    /// </summary>
    private Timer tRestart;
    /// <summary>
    /// Holds the time from getLocalNetTime, refreshed on each daily tick.
    /// </summary>
    private DateTime netTime = DateTime.UtcNow;

    /// <summary>
    /// Set by OnStop so that ProcessRequest does not rebuild a missing listener while shutting
    /// down.
    /// </summary>
    private bool bStopping = false;
    /// <summary>
    /// Loaded from the settings file and passed to the task handler in OnStart.
    /// </summary>
    private bool bEnableReservedTasks = false;
    private int iDailyInterval = 1000 * 60 * 5; // check every five mins then if correct time every 24 hours

    /// <summary>
    /// Pairs of function name and a flag, filled by buildFunctionListTuple and exposed by
    /// getFunctionList.
    /// </summary>
    private List<Tuple<String,Boolean>> tFunctionList = new List<Tuple<String,Boolean>>();
    
    /// <summary>
    /// When empty, the settings path falls back to the service's special folder (see
    /// getMiscSettingsFilePath).
    /// </summary>
    private static String sConfigPath = "";
    /// <summary>
    /// Shared starting state. setError and setBigError force it to ERRORED. setState sets it from
    /// outside.
    /// </summary>
    private static FARemoteService.eStartingState eStarted = FARemoteService.eStartingState.UNSTARTED;
    /// <summary>
    /// Last recorded error message and stack. An empty pair means no current error, which
    /// saveMiscSettings checks before writing.
    /// </summary>
    private static String sBigError = "";
    private static String sBigException = "";
    private String sServer = "";
    /// <summary>
    /// When true, the flag is passed to the base OnStart along with the port.
    /// </summary>
    private bool bPortWalker = false;
    private Timer tStarter;
    /// <summary>
    /// Counts failed task-handler starts. startHandler stops retrying at three and resets it to
    /// zero.
    /// </summary>
    private int iStarterTries = 0;
    /// <summary>
    /// Port chosen by restartHTTPListener and used once by executeRestartTimer, which then clears
    /// it.
    /// </summary>
    private String sNewRestartPort = "";

    public enum eStartingState { UNSTARTED, ERRORED, STARTED };

    #endregion Members

    #region Constructors
    
    /// <summary>
    /// Wraps the given handler in the shared static wrapper and hooks unhandled exceptions in the
    /// app domain, so crashes are recorded through setError. Each instance adds one more handler.
    /// </summary>
    public FARemoteService (FATaskHandler tHandler, int familyPort)
      : base(familyPort)
		{
			faTasks = new FATaskHandler_Flavour_Interface(tHandler);

      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
    }

    /// <summary>
    /// Records the message and stack of an unhandled exception as the current error, which also
    /// marks the starting state ERRORED.
    /// </summary>
    static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
    {
      setError(((Exception)e.ExceptionObject).Message, ((Exception)e.ExceptionObject).StackTrace);
    }


    /// <summary>
    /// Passes reserved task templates on to the shared task handler wrapper.
    /// </summary>
    protected void addReservedTaskTemplate(params FAReservedTask[] t)
    {
      faTasks.addReservedTaskTemplate(t);
    }

    /// <summary>
    /// Empty hook that subclasses can override.
    /// </summary>
    protected virtual void importFromXML(XElement x)
    {
    }

    #endregion Constructors

    #region Service Standard Functions Override

    public static void setState(FARemoteService.eStartingState e)
    {
      eStarted = e;
    }

    public static FARemoteService.eStartingState getState()
    {
      return eStarted;
    }

    /// <summary>
    /// Settings must be loaded before the server address and reserved-task flag are handed to the
    /// task handler, so those calls follow loadMiscSettings. The task handler itself is started
    /// later by startHandler on a timer, not here. The return value is the port the base listener
    /// reports after starting.
    /// </summary>
    public override String OnStart (string[] args)
    {
      initialise();

      information(LANG.service_log_created);

      information(LANG.service_log_starting);

      loadMiscSettings(sConfigPath);

      faTasks.setServerAddress(sServer);

      faTasks.setReservedTasksEnabled(bEnableReservedTasks);

      bStopping = false;

      // if set args[0] to 0 it picks port from config
      String sPortNumP = "";
      // A port given as the first start argument wins; otherwise the port read from the settings
      // file is used.
      if (args.Length > 0)
      {
        sPortNumP = args[0];
      }
      else
      {
        sPortNumP = sPortNumber;
      }

      // The base start receives the port and the walker flag as text (for example "8080" and
      // "True") and returns the port string it settled on, which is logged and returned.
      sPortNumP = base.OnStart(new String[] { sPortNumP, bPortWalker.ToString() });
      information(LANG.service_log_port_1p, sPortNumP);

      buildFunctionListTuple();

      // The first start waits 5 seconds before starting tasks. If a start timer already exists, it
      // is pushed back to 10 seconds. A period of -1 makes it fire once.
      if (tStarter == null)
      {
        tStarter = new Timer(startHandler, null, 5000, -1);
      }
      else
      {
        tStarter.Change(10000, -1);
      }

      // Writes the settings back, then starts the saver and daily timers.
      saveMiscSettings();
      startTimers();

      return sPortNumP;
    }

    /// <summary>
    /// Timer callback that starts the task handler. It clears tStarter first, so a later OnStart
    /// creates a new timer. The current error is reset before each attempt, and STARTED is only
    /// reported if the state says so afterwards.
    /// </summary>
    public void startHandler(object stateInfo)
    {
      tStarter = null;
      information(LANG.service_log_starting_tasks);
      try
      {
        if (iStarterTries < 3)
        {
          setError("", "");
          FAHTTPFunc_start.startTaskHandler(ref faTasks);

          if (getState() == FARemoteService.eStartingState.STARTED)
          {
            information(LANG.service_log_tasks_started);
            iStarterTries = 0;
          }
        }
      }
      catch (FAError_SoftwareAlreadyRunning e)
      {
        iStarterTries++;
        setError(e.Message, e.StackTrace);
        if (iStarterTries < 3)
        {
          tStarter = new Timer(startHandler, null, 10000, -1);
        }
        else
        {
          iStarterTries = 0;
        }
      }
    }

    /// <summary>
    /// Rebuilds the listener if it has gone while the service is not stopping. Any exception from
    /// request processing is recorded as the current error rather than thrown.
    /// </summary>
    protected override void ProcessRequest()
    {
      if (hListener == null && !bStopping)
      {
        warning(LANG.service_listener_was_null);
        establishListener();
      }
      try
      {
        base.ProcessRequest();
      }
      catch (Exception e)
      {
        setBigError(e);
      }
    }
    
    /// <summary>
    /// Builds the settings file path by choosing the folder, making sure it ends with a backslash,
    /// then adding the lowercased localised word for config plus ".spc".
    /// </summary>
    public String getMiscSettingsFilePath()
    {
      String sSettingsPath = (sConfigPath == "") ? MireTra.Agnostic.File.FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName()) : sConfigPath;
      sSettingsPath += (sSettingsPath.EndsWith("\\") ? "" : "\\");
      sSettingsPath += Languages.getTextLower(LANG.func_noun_config) + ".spc";

      return sSettingsPath;
    }

    /// <summary>
    /// Skips writing while an error is recorded, so the file on disk is left as it was. Otherwise
    /// it deletes the old file and saves a fresh XML document with the ID block, port, walker flag,
    /// memory allocation, reserved flag, server address and proxy block.
    /// </summary>
    private void saveMiscSettings()
    {
      if (getError() != "")
        return;
      String sMiscPath = getMiscSettingsFilePath();
      if (File.Exists(sMiscPath))
        File.Delete(sMiscPath);


      XElement x = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_settings));
      x.Add(FAID.exportToXML());
      x.Add(new XElement(Languages.getTextLower(LANG.func_noun_port), new XAttribute(Languages.getTextLower(LANG.func_noun_description), Languages.getTextLower(LANG.cfg_desc_port)), FAHTTPListener.sPortNumber));
      x.Add(new XElement(Languages.getTextLower(LANG.func_adjective_walker), new XAttribute(Languages.getTextLower(LANG.func_noun_description), Languages.getTextLower(LANG.cfg_desc_port_walker)), bPortWalker));
      x.Add(new XElement(Languages.getTextLower(LANG.func_noun_memory), new XAttribute(Languages.getTextLower(LANG.func_noun_description), Languages.getTextLower(LANG.cfg_desc_memory)), faTasks.getMemoryAllocation().ToString()));
      x.Add(new XElement(Languages.getTextLower(LANG.func_noun_reserved), new XAttribute(Languages.getTextLower(LANG.func_noun_description), Languages.getTextLower(LANG.cfg_desc_reserved)), bEnableReservedTasks));
      x.Add(new XElement(Languages.getTextLower(LANG.func_noun_address), sServer));
      x.Add(FAProxy.exportFromXML());

      XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), x);
      doc.Save(sMiscPath);
    }

    /// <summary>
    /// Reads each setting only when the file exists. A missing walker, reserved or address element
    /// resets that field to false or empty, while a missing port or memory element keeps the
    /// current value. bool.Parse throws on text other than true or false in any letter case, which
    /// leaves the load unfinished.
    /// </summary>
    private void loadMiscSettings(String sMiscPath)
    {
      if (sMiscPath == "")
        sMiscPath = getMiscSettingsFilePath();
      if (File.Exists(sMiscPath))
      {
        XDocument doc = XDocument.Load(sMiscPath);


        XElement node;
        // The ID element's name is the localised words for file and ID joined with no separator.
        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_file) + Languages.getTextLower(LANG.func_noun_id));
        if (node != null)
          FAID.importFromXML(node);

        node = doc.Root.Element(Languages.getTextLower(LANG.func_adjective_walker));
        if (node != null)
          bPortWalker = bool.Parse(node.Value);
        else
          bPortWalker = false;

        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_port));
        if (node != null)
          sPortNumber = node.Value;

        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_reserved));
        if (node != null)
          bEnableReservedTasks = bool.Parse(node.Value);
        else
          bEnableReservedTasks = false;

        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_address));
        if (node != null)
          sServer = node.Value;
        else
          sServer = "";

        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_memory));
        if (node != null)
        {
          // A memory value that is not a valid unsigned number is ignored, and the current
          // allocation stays.
          try
          {
            String sMemory = node.Value;
            ulong memory = ulong.Parse(sMemory);
            faTasks.setMemoryAllocation(memory);
          }
          catch { }
        }

        node = doc.Root.Element(Languages.getTextLower(LANG.func_noun_proxy));
        if (node != null)
          FAProxy.importFromXML(node);
      }
    }

    /// <summary>
    /// Turns the URL path into a function name and arguments. Uri.Segments keeps the slashes, so
    /// "/func/A%20B/" yields "/", "func/", "A%20B/", which gives function "func" and the argument
    /// "A B". A bare "/" gives one segment and shows the about page as XHTML.
    /// </summary>
    protected override XDocument processCallBack(HttpListenerContext hContext)
    {
      try {
      
        String[] pathSegments = hContext.Request.Url.Segments;
        String[] remainingSegments;

        XDocument xdReturn;

        // what final suffix for HTTP?
        try
        {
          // start after /
          if (pathSegments.Length > 1)
          {
            // delete / at end of segments
            if (pathSegments.Length > 2)
            {
              remainingSegments = new string[pathSegments.Length - 2];
              // Segments from index 2 on are arguments. The trailing slash is dropped, and only
              // %20 is turned into a space here; other escapes stay as they are.
              for (int i = 2; i < pathSegments.Length; i++)
              {
                remainingSegments[i - 2] = pathSegments[i].EndsWith("/") ? pathSegments[i].Substring(0, pathSegments[i].Length - 1) : pathSegments[i];
                remainingSegments[i - 2] = remainingSegments[i - 2].Replace("%20", " ");
              }
              xdReturn = parseFunction((pathSegments[1].EndsWith("/") ? pathSegments[1].Substring(0, pathSegments[1].Length - 1) : pathSegments[1]), hContext.Request, remainingSegments);
            }
            else
            {
              xdReturn = parseFunction((pathSegments[1].EndsWith("/") ? pathSegments[1].Substring(0, pathSegments[1].Length - 1) : pathSegments[1]), hContext.Request, new string[0]);
            }
          }
          else
          {
            xdReturn = parseFunction(LANG.http_func_about + "_xhtml", hContext.Request, new string[0]);
          }
        }
        catch (Exception e)
        {
          xdReturn = returnMessage(LANG.http_message_unhandled_http_exception_2p, e.Message, hContext.Request.Url.ToString());
        }
        return xdReturn;
      }
      catch (System.Exception e)
      {
        throw new FAError_HTTPException(e.Message, e.StackTrace, hContext.Request.Url.AbsoluteUri);
      }
    }

    /// <summary>
    /// Handles one accepted request. Once the kill time has passed, requests are no longer
    /// processed and the listener is stopped. Otherwise the request is timed, answered in the
    /// finally block whatever happened, and logged with its path, remote endpoint and elapsed
    /// milliseconds.
    /// </summary>
    protected override void ListenerCallback(IAsyncResult result)
    {
      String urlPath = "";
      try
      {
        // ignore all requests after kill time
        if (!isKillTime())
        {
          HttpListenerContext hContext = hListener.EndGetContext(result);
          Stopwatch sw = new Stopwatch();
          XDocument xdTemp = null;

          try
          {
            urlPath = hContext.Request.Url.AbsolutePath;

            sw.Start();
            // A page from another site may neither drive the service nor read its answers
            String sOrigin = hContext.Request.Headers["Origin"];
            if (sOrigin != null && sOrigin != hContext.Request.Url.GetLeftPart(UriPartial.Authority))
            {
              throw new UnauthorizedAccessException(sOrigin);
            }
            xdTemp = processCallBack(hContext);
          }
          catch (System.Exception e)
          {
            // Any failure, including the rejected Origin, still yields a message document, so the
            // finally block always has content to send.
            xdTemp = returnMessage(LANG.http_message_unhandled_exception_1p, e.Message);
          }
          finally
          {
            sw.Stop();
            important(LANG.service_log_url_command_3p, urlPath, hContext.Request.RemoteEndPoint.ToString(), sw.ElapsedMilliseconds.ToString());
            // The response body is the document text encoded as UTF-8.
            Byte[] tOut = System.Text.Encoding.UTF8.GetBytes(xdTemp.ToString());
            try
            {
              // The allowed origin is always the service's own scheme, host and port, taken from
              // the request URL.
              hContext.Response.AppendHeader("Access-Control-Allow-Origin", hContext.Request.Url.GetLeftPart(UriPartial.Authority));
              hContext.Response.OutputStream.Write(tOut, 0, tOut.Length);
              hContext.Response.StatusCode = 200;
              // Close failures are swallowed both after a successful write and after a failed one,
              // so the callback does not throw from here.
              try
              {
                hContext.Response.Close();
              }
              catch { }
            }
            catch
            {
              try
              {
                hContext.Response.Close();
              }
              catch { }
            }
          }
        }
        else
        {
          information(LANG.service_log_stopping_kill_time);
          if (hListener != null && hListener.IsListening)
            hListener.Stop(); // stop listening for new connections
        }
      }
      catch (System.Exception e)
      {
        development(LANG.service_end_context_exception_1p, new String[] { e.Message });
        development(LANG.service_end_context_stack_1p, new String[] { e.StackTrace });
      }
    }

    #endregion Service Standard Functions Override

  #region Error Handling and Exceptions
    /// <summary>
    /// Both getters return sanitised copies, and the stored raw text stays unchanged.
    /// </summary>
    public static String getError()
    {
      return FAFormatter.sanitiseString(sBigError);
    }

    public static String getException()
    {
      return FAFormatter.sanitiseString(sBigException);
    }

    /// <summary>
    /// Stores the message and stack together and logs them when either one is non-empty; a logging
    /// failure is ignored. Passing two empty strings clears the error but does not reset the
    /// starting state from ERRORED.
    /// </summary>
    public static void setError(String e, String stack = "")
    {
      FAStackLogger.testStack();
      sBigError = e;
      sBigException = stack;
      if ((e != "") || (stack != ""))
      {
        try
        {
          error(LANG.service_log_big_error_1p, sBigError);
          error(LANG.service_log_big_error_stack_1p, sBigException);
        }
        catch
        {
        }
        eStarted = eStartingState.ERRORED;
      }
    }

    public void setBigError(String e)
    {
      setError(e);
    }

    /// <summary>
    /// Marks the state ERRORED before building the text. The message gets the function name in
    /// parentheses as a prefix, so sFunc "save" with message "denied" gives "(save) denied". An
    /// inner exception is logged, and its stack is appended after an "Inner:" marker.
    /// </summary>
    public void setBigError(Exception e, String sFunc = "")
    {
      eStarted = eStartingState.ERRORED;
      FAStackLogger.testStack();

      String prepend = "";
      if (sFunc != "")
        prepend = "(" + sFunc + ") ";
      prepend += e.Message;

      String stack = e.StackTrace;
      if (e.InnerException != null)
      {
        error(LANG.dev_log_message_1p, e.InnerException.Message);
        error(LANG.service_log_big_error_inner_stack_1p, e.InnerException.StackTrace);
        stack += "\r\n\r\nInner: " + e.InnerException.StackTrace;
      }
      setError(prepend, stack);
    }
    
    #endregion Error Handling and Exceptions

    #region Timers

    /// <summary>
    /// Hourly save. tSaver is cleared first, so startTimers in finally creates the next one-hour
    /// timer even if saving failed.
    /// </summary>
    private void saverElapsed(object stateInfo)
    {
      tSaver = null;
      try
      {
        information(LANG.service_saving_tasks_and_settings);

        saveMiscSettings();
        FAStackLogger.testStack();

      }
      catch (System.Exception e)
      {
        setBigError(e);
      }
      finally
      {
        if (tSaver == null)
        {
          startTimers();
        }
      }

    }

    /// <summary>
    /// The first tick comes five minutes after start. It then refreshes netTime, widens the
    /// interval to 24 hours and re-arms through startTimers, so later ticks are one day apart.
    /// </summary>
    private void dailyElapsed(object stateInfo)
    {
      tDaily = null;
      FAStackLogger.testStack();

      netTime = FATimeFunctions.getLocalNetTime();

      iDailyInterval = 1000 * 60 * 60 * 24; // one day interval

      startTimers();
    }

    /// <summary>
    /// Creates only the timers that are null, so calling it while a timer is pending does not reset
    /// that timer.
    /// </summary>
    private void startTimers()
    {
      if (tSaver == null)
      {
        // every hour - will do on stop too
        tSaver = new Timer(saverElapsed, null, (1000 * 60 * 60), -1);
      }

      if (tDaily == null)
      {
        // every interval (default 5 mins)
        tDaily = new Timer(dailyElapsed, null, iDailyInterval, -1);
      }
    }

    /// <summary>
    /// Cancels and disposes only the saver timer; the daily timer keeps its schedule.
    /// </summary>
    private void stopTimer()
    {
      if (tSaver != null)
      {
        tSaver.Change(-1, -1);
        tSaver.Dispose();
        tSaver = null;
      }
    }
    #endregion Timers

    #region Service Standard Functions

    /// <summary>
    /// Sets bStopping before anything else, so ProcessRequest will not rebuild the listener.
    /// Setting a kill time 5 seconds ahead makes ListenerCallback refuse requests after that. The
    /// listener stops before the tasks do; any failure is recorded as the current error.
    /// </summary>
    public override void OnStop()
    {
      try 
      {
        information(LANG.service_log_stopping);
        bStopping = true;
        setKillTime(DateTime.Now.AddSeconds(5));

        FAStackLogger.testStack();

        stopTimer();
        base.OnStop();

        faTasks.OnStop();
      }
      catch (System.Exception e)
      {
        setBigError(e);
      }
    }

    /// <summary>
    /// Resumes the base listener, restarts the timers, then resumes the tasks with false as the
    /// argument.
    /// </summary>
    public override void OnContinue()
    {

      information(LANG.service_log_continuing);
      FAStackLogger.testStack();

      base.OnContinue();
      startTimers();

      faTasks.OnContinue(false);
    }

    /// <summary>
    /// Pauses in the reverse order of OnContinue: base listener, then the saver timer, then the
    /// tasks.
    /// </summary>
    public override void OnPause()
    {

      information(LANG.service_log_pausing);
      FAStackLogger.testStack();

      base.OnPause();
      stopTimer();

      faTasks.OnPause();
    }

    #endregion Service Standard Functions

    #region http functions

    /// <summary>
    /// Takes the function name and URL arguments. A "_xhtml" suffix asks for XHTML output, and
    /// every "_xhtml" in the name is removed. Foreign clients are turned away when local access is
    /// restricted. Only one request at a time runs the handlers; any other gets the busy response.
    /// The XHTML wrapping happens after the parser is freed.
    /// </summary>
    public override XDocument parseFunction(String sFuncName, HttpListenerRequest hLR, params String[] args)
    {
      bool bXHTMLOutput = false;
      if (sFuncName.EndsWith("_xhtml"))
      {
        bXHTMLOutput = true;
        sFuncName = sFuncName.Replace("_xhtml", "");
      }

      if (restrictLocalAccess() && isClientForeign(hLR.RemoteEndPoint))
      {
        return noForeignAccess(bXHTMLOutput);
      }


      XDocument xdReturn;

      // The busy flag is set here and cleared in finally, so an exception in a handler does not
      // leave the parser locked.
      if (!isParserBusy())
      {
        makeParserBusy();

        try
        {
          // log data, prepare user info etc
          FAStackLogger.testStack();
          if (hLR.ContentLength64 > 0)
          {
            information(LANG.service_log_data_length_1p, hLR.ContentLength64.ToString());
          }

          // replace special characters in arguments
          for (int i = 0; i < args.Length; i++)
          {
            args[i] = MireTra.Agnostic.FATypeConversionFunctions.replaceSpecialCharacters(args[i]);
          }

          // prepare XDocs for output
          if (sFuncName == LANG.http_func_config_get)
          {
            xdReturn = getConfig(args);
          }
          else if (sFuncName == LANG.http_func_config_add)
          {
            xdReturn = addConfig(hLR, args);
          }
          else if (sFuncName == LANG.http_func_in_manual_batch)
          {
            xdReturn = receiveBatch(hLR);
          }
          else if (sFuncName == LANG.http_func_out_manual_batch)
          {
            xdReturn = sendBatch(args);
          }
          else if (sFuncName == LANG.http_func_delete_manual_batch)
          {
            xdReturn = deleteBatch(args);
          }
          else if (sFuncName == LANG.http_func_available_batches)
          {
            xdReturn = getAvailableBatches(args);
          }
          else if (sFuncName == LANG.http_func_get_log)
          {
            xdReturn = getLog(hLR, args);
          }
          else if (sFuncName == LANG.http_func_get_multi_blank_task_templates)
          {
            xdReturn = getBlankTaskTemplates(args);
          }
          else if (sFuncName == LANG.http_func_get_blank_task_template)
          {
            xdReturn = getBlankTaskTemplate(args);
          }
          else if (sFuncName == LANG.http_func_save_all_configs)
          {
            xdReturn = saveAllConfigs(bXHTMLOutput);
          }
          else if (sFuncName == LANG.http_func_get_all_local_printers)
          {
            xdReturn = getAllLocalPrinters();
          }
          else if (sFuncName == LANG.http_func_get_all_printer_sources)
          {
            xdReturn = getAllLocalPrinterSources(args);
          }
          else if (sFuncName == LANG.http_func_local_directory_check)
          {
            xdReturn = isLocalDirectoryAccessible(hLR);
          }
          else if (sFuncName == LANG.http_func_kill_service)
          {
            // With no arguments the kill delay defaults to "0", meaning stop taking requests at
            // once.
            xdReturn = httpKill(bXHTMLOutput, (args == null || args.Length == 0 ? "0" : args[0]));
          }
          else if (sFuncName == LANG.http_func_export_dictionary)
          {
            xdReturn = exportDictionary((args == null || args.Length == 0 ? "" : args[0]));
          }
          else if (sFuncName == LANG.http_func_restart_http_listener)
          {
            xdReturn = restartHTTPListener(args);
          }
          else if (functionLoaded(sFuncName))
          {
            // The list function with no arguments gets every loaded function name. The handshake
            // gets the runtime type name, so a subclass reports its own class name.
            if (((args == null || args.Length == 0)) && (sFuncName == LANG.http_func_list))
            {
              xdReturn = executeFunction(sFuncName, bXHTMLOutput, ref faTasks, new Object[] { getAllLoadedFunctions(), null });
            }
            else if (sFuncName == LANG.http_func_handshake)
            {
              String sName = this.GetType().Name;
              xdReturn = executeFunction(sFuncName, bXHTMLOutput, ref faTasks, new Object[] { new String[] { sName }, null });
            }
            else
            {
              xdReturn = executeFunction(sFuncName, bXHTMLOutput, ref faTasks, new Object[] { args, hLR });
            }
          }
          else
          {
            xdReturn = executeFunction(LANG.http_func_about, true, ref faTasks, new Object[] { args, hLR });
          }
        }
        catch (System.Exception e)
        {
          warning(LANG.dev_log_message_1p, e.Message);
          warning(LANG.dev_log_stack_1p, e.StackTrace);
          throw e;
        }
        finally
        {
          if (FALicenced.isReady())
          {
            FATaskHandler.dailyCheck();
          }
          freeUpParser();
        }
      }
      else
      {
        // Busy reply, sent while another request holds the parser.
        xdReturn = base.executeFunction(LANG.http_func_busy, bXHTMLOutput, null);

      }

      if (bXHTMLOutput)
      {
        try
        {
          xdReturn = formatForXHTML(xdReturn);
        }
        catch
        {
          xdReturn = returnMessage(LANG.http_err_xhtml_not_supported);
        }
      }

      return xdReturn;
    }

    /// <summary>
    /// Expects a body root whose first attribute holds the page title. It adds a link to the XHTML
    /// function list, then puts the body into an html element with a head and title and an XHTML
    /// 1.0 Strict doctype.
    /// </summary>
    protected override XDocument formatForXHTML(XDocument x)
    {
      String sTitle = x.Element("body").FirstAttribute.Value;
      x.Element("body").Add(new XElement("p", createHyperLink(("/" + LANG.http_func_list + "_xhtml"), Languages.getText(LANG.http_noun_function_list))));

      XDocument xdx = new XDocument();
      xdx.AddFirst(new XDocumentType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null));
      xdx.Add(new XElement("html", new XElement("head", new XElement("title", sTitle)), x.FirstNode));
      return xdx;
    }

    protected override XElement createHyperLink(String url, String text)
    {
      XElement x = new XElement("a", text);
      x.Add(new XAttribute("href", url));
      return x;
    }

    #endregion http functions

    #region Function Build

    /// <summary>
    /// Fills the function table with name and flag pairs. It appends without clearing, so the table
    /// holds one set of entries per call.
    /// </summary>
    private void buildFunctionListTuple()
    {
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_about, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_man, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_list, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_stop, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_start, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_status, false));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_add, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_get, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_delete, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_clean, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_clearup, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_config_set, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_import_configs, true));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_tasks_get, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_task_stop, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_task_start, true));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_log, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_IPONames, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_blank_IPO, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_example_file_vars, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_blank_task, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_multi_blank_task_templates, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_blank_task_template, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_blank_task_template_name, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_save_all_configs, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_supported_languages, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_export_dictionary, true));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_kill_service, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_tasks_status, false));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_start_IPO, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_stop_IPO, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_clear_IPO_errors, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_possible_enums, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_blank_ipo_triggers, false));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_all_local_printers, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_printer_supported_file_types, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_input_supported_file_types, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_get_all_printer_sources, true));

      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_local_directory_check, true));

      // manual batch handler
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_in_manual_batch, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_out_manual_batch, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_available_batches, true));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_delete_manual_batch, true));

      // needed to determine remote connection
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_handshake, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_special_character_replacements, false));
      tFunctionList.Add(new Tuple<String, Boolean>(LANG.http_func_restart_http_listener, true));
    }

    public List<Tuple<String, Boolean>> getFunctionList()
    {
      return tFunctionList;
    }


    #endregion Function Build

    #region HTTP Functions

    /// <summary>
    /// Pauses the service first (listener, saver timer and tasks), then schedules the restart for 5
    /// seconds later unless one is already pending.
    /// </summary>
    private void startRestartTimer()
    {
      OnPause();
      if (tRestart == null)
      {
        tRestart = new Timer(executeRestartTimer, null, 5000, -1);
      }
    }

    /// <summary>
    /// Restarts the listener on the stored port if there is one, then clears the stored port
    /// whether or not a restart happened.
    /// </summary>
    private void executeRestartTimer(object stateInfo)
    {
      tRestart = null;
      if (sNewRestartPort != null && sNewRestartPort != "")
      {
        restartListener(sNewRestartPort);
      }
      sNewRestartPort = "";
    }

    /// <summary>
    /// int.Parse makes sure the port is numeric: a port argument such as "8081" is used, otherwise
    /// the configured port. A non-number throws and becomes an error message upstream. The result
    /// is sent before the delayed restart, so the client sees the new port in the reply.
    /// </summary>
    private XDocument restartHTTPListener(params String[] args) {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(MireTra.Agnostic.Lang.Languages.getText(LANG.http_noun_result));
      String sFunctionName = MireTra.Agnostic.Lang.Languages.getText(LANG.http_func_restart_http_listener);
      xResult.Add(new XAttribute(MireTra.Agnostic.Lang.Languages.getText(LANG.http_noun_name), sFunctionName));

      String sPort = "";

      if (args.Length > 0)
      {
        int i = int.Parse(args[0]);
        sPort = i.ToString();
      }
      else
      {
        int i = int.Parse(FAHTTPListener.sPortNumber);
        sPort = i.ToString();
      }

      // The requested port and the family port are handed to getLocalOpenPortNumber, and its
      // answer becomes the port the restart will use.
      sNewRestartPort = FAPortFunctions.getLocalOpenPortNumber(true, int.Parse(sPort), FAHTTPListener.getFamilyPort()).ToString();

      startRestartTimer();

      String sMessage = Languages.getTextFormatted(LANG.http_msg_restart_imminent_1p, sNewRestartPort);

      xResult = new XElement(Languages.getTextLower(LANG.http_noun_result), sMessage);
      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Sets the kill time to now plus the given seconds ("" counts as 0) and reports it in "u"
    /// format. The root is "body" for XHTML output so formatForXHTML can wrap it. After that time
    /// ListenerCallback stops the listener.
    /// </summary>
    private XDocument httpKill(Boolean bXHTMLOutput, String sSeconds)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement((bXHTMLOutput ? "body" : MireTra.Agnostic.Lang.Languages.getText(LANG.http_noun_result)));
      String sFunctionName = MireTra.Agnostic.Lang.Languages.getText(LANG.http_func_kill_service);
      xResult.Add(new XAttribute(MireTra.Agnostic.Lang.Languages.getText(LANG.http_noun_name), sFunctionName));

      int iSeconds = ((sSeconds == null | sSeconds == "") ? 0 : int.Parse(sSeconds));

      setKillTime(DateTime.Now.AddSeconds(iSeconds));

      if (bXHTMLOutput)
        xResult.Add(new XElement("p", Languages.getText(LANG.http_msg_kill_time) + getKillTime().ToString("u")));
      else
        xResult.Add(new XElement(MireTra.Agnostic.Lang.Languages.getText(LANG.http_noun_kill_time), getKillTime().ToString("u")));

      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Exports one template for each argument, defaulting to the localised blank task name. Each
    /// template is exported to XML before cleanUp is called on it.
    /// </summary>
    private XDocument getBlankTaskTemplate(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_get_blank_task);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));


      XElement xTasks = new XElement(Languages.getTextLower(LANG.func_noun_tasks));

      if ((args == null) || (args.Length == 0))
      {
        args = new String[1];
        args[0] = Languages.getText(LANG.func_noun_blank_task);
      }


      foreach (String sArg in args)
      {
        FATask tTask = faTasks.getTaskTemplate(sArg);
        xTasks.Add(tTask.exportToXML());
        tTask.cleanUp();
      }

      xResult.Add(xTasks);
      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// Expects a base name, a count and an optional per-reference flag. Numbers are zero-padded to
    /// one more digit than the count has: base "Job" and count "12" give width 3 and names Job_001
    /// to Job_012, each passing its number as the suffix.
    /// </summary>
    private XDocument getBlankTaskTemplates(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_get_multi_blank_task_templates);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      XElement xTasks = new XElement(Languages.getTextLower(LANG.func_noun_tasks));

      if ((args != null) && (args.Length > 0))
      {
        int iNum = int.Parse(args[1]);
        bool bPerRef = false;
        if (args.Length > 2)
        {
          bPerRef = bool.Parse(args[2]);
        }
        int iLen = args[1].Length + 1; // int
        for (int i = 1; i <= iNum; i++)
        {
          string sNum = i.ToString("D" + iLen);
          FATask tTask = faTasks.getTaskTemplateWithSuffix(args[0] + "_" + sNum, sNum, bPerRef);
          xTasks.Add(tTask.exportToXML());
          tTask.cleanUp();
        }
      }
      else
      {
        xTasks.Add(faTasks.getTaskTemplate(Languages.getText(LANG.func_noun_blank_task)).exportToXML());
      }


      xResult.Add(xTasks);
      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// Wraps the local printer list from the exporter in a result element.
    /// </summary>
    public XDocument getAllLocalPrinters()
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_get_all_local_printers);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      xResult.Add(FAIPOExporter.exportLocalPrinterList());

      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// Adds one source list per printer name in the arguments; with none, the result has only its
    /// name attribute.
    /// </summary>
    public XDocument getAllLocalPrinterSources(params String[] sPrinterNames)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_get_all_printer_sources);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      foreach (String sPrinterName in sPrinterNames)
      {
        xResult.Add(FAIPOExporter.exportLocalPrinterSourcesList(sPrinterName));
      }

      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// The first argument names a task; any more name files or IPOs inside it. An optional XML body
    /// can give a line count and one or more level filters, and the line count stays -1 when none
    /// is given. If the task is not found, the result is empty.
    /// </summary>
    public XDocument getLog(HttpListenerRequest hLR, params String[] sFIPONames)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.func_noun_logs);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      XElement xLog = null;

      if (sFIPONames.Length > 0) {

        String sData = "";
        using (var reader = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
        {
          sData = reader.ReadToEnd();
        }

        int iLines = -1;
        List<LogPriority> pPriointies = new List<LogPriority>();
        // An empty body skips parsing, so no line limit and no priority filter are applied.
        if (sData.Length > 0)
        {
          XElement xLogData = XElement.Parse(sData);
          if (xLogData.Element(Languages.getTextLower(LANG.func_noun_lines)) != null)
          {
            iLines = int.Parse(xLogData.Element(Languages.getTextLower(LANG.func_noun_lines)).Value);
          }

          var xPriorities = xLogData.Elements(Languages.getTextLower(LANG.func_noun_level));

          foreach (XElement p in xPriorities)
          {
            if (p != null && p.Value.Length > 0)
            {
              pPriointies.Add((LogPriority)MireTra.Agnostic.FATypeConversionFunctions.stringValueToEnum(p.Value, typeof(LogPriority)));
            }
          }
        }
        String sTask = sFIPONames[0];
        FATask cTask = faTasks.getTaskByName(sTask);
        if (cTask != null)
        {
          if (sFIPONames.Length > 1)
          {
            for (int i = 1; i < sFIPONames.Length; i++)
            {
              xLog = null;
              // Names beginning with the localised word for file are tried as file logs first. If
              // that gives nothing, the same name is looked up as an IPO.
              if (sFIPONames[i].StartsWith(Languages.getText(LANG.func_noun_file)))
              {
                xLog = (cTask.getFileLog(sFIPONames[i], -1));
              }
              if (xLog == null)
              {
                FAIPO cIPO = cTask.getIPOByName(sFIPONames[i]);
                if (cIPO != null)
                {
                  if (pPriointies.Count > 0)
                  {
                    xLog = cIPO.getLog(iLines, pPriointies.ToArray());
                  }
                  else
                  {
                    xLog = cIPO.getLog(iLines);
                  }
                }
              }
              // A missing or childless log is replaced by a placeholder message, so every
              // requested name gets an entry in the result.
              if (xLog == null || xLog.FirstNode == null)
              {
                xLog = new XElement(Languages.getTextLower(LANG.func_noun_log), Languages.getTextFormatted(LANG.err_log_empty_or_not_found_1p, sFIPONames[i]));
              }
              xResult.Add(new XElement(Languages.getTextLower(LANG.func_noun_log), new XAttribute(Languages.getTextNoSpace(LANG.func_noun_name), sFIPONames[i]), xLog));
            }
          }
          else
          {
            // With only a task name, the task's own log is returned, tagged with that name.
            if (pPriointies.Count > 0)
            {
              xLog = cTask.getLog(iLines, pPriointies.ToArray());
            }
            else
            {
              xLog = cTask.getLog(iLines);
            }
            xLog.Add(new XAttribute(Languages.getTextNoSpace(LANG.func_noun_name), sFIPONames[0]));
            xResult.Add(xLog);
          }
        }
      }

      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// Saves every task to XML and reports it. The root is "body" for XHTML output so the result
    /// can be wrapped.
    /// </summary>
    public XDocument saveAllConfigs(Boolean bXHTMLOutput)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement((bXHTMLOutput ? "body" : Languages.getTextLower(LANG.http_noun_result)));
      String sFunctionName = Languages.getText(LANG.http_func_save_all_configs);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      faTasks.saveAllTasksToXML();
      xResult.Add(new XElement(Languages.getTextLower(LANG.func_noun_tasks), Languages.getTextLower(LANG.func_verb_saved)));

      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// One argument exports the whole named task; further arguments export only the named IPOs of
    /// that task. With no arguments the result is empty.
    /// </summary>
    public XDocument getConfig(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));

      if (args.Length > 0)
      {
        FATask tTask = faTasks.getTaskByName(args[0]);
        if (args.Length == 1)
        {
          xResult.Add(tTask.exportToXML());
        }
        else
        {
          for (int i = 1; i < args.Length; i++)
          {
            xResult.Add(tTask.getIPOByName(args[i]).exportToXML());
          }
        }
      }
      xd.Add(xResult);
      return xd;
    }

    public XDocument exportDictionary(String sLanguage)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_export_dictionary);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      xResult.Add(FAIPOExporter.exportDictionary(sLanguage));
      xd.Add(xResult);

      return xd;
    }

    /// <summary>
    /// Reads an XML body with path elements and returns one rights element per path, in the same
    /// order, each listing the access right names found for that directory. These element names use
    /// getText, not the lowercase form.
    /// </summary>
    public XDocument isLocalDirectoryAccessible(HttpListenerRequest hLR)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      String sFunctionName = Languages.getText(LANG.http_func_local_directory_check);
      xResult.Add(new XAttribute(Languages.getText(LANG.http_noun_name), sFunctionName));

      String sData = "";
      using (var reader = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
      {
        sData = reader.ReadToEnd();
      }

      XElement xPaths = XElement.Parse(sData);

      foreach (XElement p in xPaths.Elements(Languages.getText(LANG.func_noun_path)))
      {
        XElement xRights = new XElement(Languages.getText(LANG.func_noun_rights));

        FAFileAccessRights[] rs = MireTra.Native.Utility.FAFileFunctions.getDirAccessRightsAsString(p.Value.ToString());
        foreach (FAFileAccessRights r in rs)
        {
          xRights.Add(new XElement(Languages.getText(LANG.func_noun_right), MireTra.Agnostic.FATypeConversionFunctions.enumValueNameToString(r)));
        }
        xResult.Add(xRights);
      }


      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Expects an XML body with task elements, each carrying a name attribute and batch children.
    /// Each batch is written to that task's input folder, with one result entry per batch.
    /// </summary>
    public XDocument receiveBatch(HttpListenerRequest hLR)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));

      String sData = "";
      using (var reader = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
      {
        sData = reader.ReadToEnd();
      }

      XElement xBatch = XElement.Parse(sData, LoadOptions.None);

      foreach (XElement tasks in xBatch.Elements(Languages.getTextLower(LANG.func_noun_task)))
      {
        String sTaskName = tasks.Attribute(Languages.getTextLower(LANG.func_noun_name)).Value;

        

        foreach (XElement files in tasks.Elements(Languages.getTextLower(LANG.func_noun_batch)))
        {
          String sNewBatchID = "";
          // A batch without a name attribute gets an empty batch ID.
          try
          {
            sNewBatchID = files.Attribute(Languages.getTextLower(LANG.func_noun_name)).Value;
          }
          catch { }
          sendToTaskInput(sTaskName, files, sNewBatchID);
          xResult.Add(new XElement(Languages.getText(LANG.func_noun_task), new XAttribute(Languages.getText(LANG.func_noun_name), sTaskName), Languages.getText(LANG.func_noun_files) + " " + Languages.getText(LANG.func_verb_added)));
        }
      }

      xd.Add(xResult);
      return xd;    
    }

    /// <summary>
    /// Takes the task name and then batch IDs. An ID matches a ready out-file whose name without
    /// extension is equal to it, and each match is deleted. With fewer than two arguments nothing
    /// happens.
    /// </summary>
    public XDocument deleteBatch(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));

      if (args.Length > 1)
      {
        String sTask = args[0];
        for (int i = 1; i < args.Length; i++)
        {
          String sBatchID = args[i];
          String[] files = faTasks.getTaskByName(sTask).getReadyServerOutFiles();
          foreach (String file in files)
          {
            if (sBatchID == Path.GetFileNameWithoutExtension(file))
            {
              faTasks.getTaskByName(sTask).deleteReadyServerOutFile(file);
              xResult.Add(new XElement(Languages.getTextLower(LANG.func_verb_deleted), sBatchID));
            }
          }
        }
      }

      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Same matching as deleteBatch, but each matching file's batch element is added to the result
    /// and the file is then deleted, so a batch can be fetched only once.
    /// </summary>
    public XDocument sendBatch(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));

      if (args.Length > 1)
      {
        String sTask = args[0];
        for (int i = 1; i < args.Length; i++)
        {
          String sBatchID = args[i];
          // The file list is read again for each ID, so files deleted for an earlier ID are no
          // longer listed.
          String[] files = faTasks.getTaskByName(sTask).getReadyServerOutFiles();
          foreach (String file in files)
          {
            if (sBatchID == Path.GetFileNameWithoutExtension(file))
            {
              XDocument xBatch = XDocument.Load(file);
              xResult.Add(xBatch.Element(Languages.getTextLower(LANG.func_noun_batch)));
              faTasks.getTaskByName(sTask).deleteReadyServerOutFile(file);
            }
          }
        }
      }

      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Lists the IDs of the task's ready out-files, which are the file names without extension.
    /// </summary>
    public XDocument getAvailableBatches(params String[] args)
    {
      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));
      if (args.Length > 0)
      {
        String sTask = args[0];
        String[] files = faTasks.getTaskByName(sTask).getReadyServerOutFiles();
        foreach (String file in files)
        {
          xResult.Add(new XElement(Languages.getTextLower(LANG.func_noun_batch), Path.GetFileNameWithoutExtension(file)));
        }
      }     

      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Writes one batch into &lt;base folder&gt;\&lt;srv&gt;\&lt;in&gt;\ as "_" + task name + batch
    /// ID + suffix + ".spb". An unknown task throws FAError_ObjectNull. The batch element goes
    /// under a new root element before saving.
    /// </summary>
    public void sendToTaskInput(String sTaskName, XElement xFiles, String sNewBatchID)
    {
      // ALL atomically processed manually added files will be renamed
      // There is a basic renaming schema that takes into account the total number of files to process,
      // if too many pad value with leading zeros
      String sBaseFolder = "";
      try
      {
        sBaseFolder = faTasks.getTaskByName(sTaskName).getBaseFolder();
      }
      catch
      {
        throw new FAError_ObjectNull(Languages.getTextLower(LANG.func_noun_task) + ": " + sTaskName);
      }

      XDocument xUpload = new XDocument();

      xUpload.Add(new XElement(Languages.getTextLower(LANG.func_noun_root)));
      xUpload.Root.Add(xFiles);
      XAttribute xTotal = xFiles.Attribute(Languages.getTextLower(LANG.func_noun_total));

      String sSuffix = "";

      // The suffix needs both a total and a number attribute. Total "12" and number "3" give width
      // 3 and the suffix "_012_003".
      if (xTotal != null && xTotal.Value != "")
      {
        String sTot = xTotal.Value;
        XAttribute xNum = xFiles.Attribute(Languages.getTextLower(LANG.func_noun_number));
        if (xNum != null && xNum.Value != "")
        {
          String sNum = xNum.Value;
          int iNum = int.Parse(sNum);
          int iLen = sTot.Length + 1; // int
          sNum = iNum.ToString("D" + iLen);
          int iTot = int.Parse(sTot);
          sTot = iTot.ToString("D" + iLen);
          sSuffix = "_" + sTot + "_" + sNum;
        }
      }

      sBaseFolder += (sBaseFolder.EndsWith("\\") ? "" : "\\");

      String sFF = sBaseFolder + Languages.getTextLower(LANG.func_noun_srv) + "\\" +  Languages.getTextLower(LANG.func_adjective_in) + "\\";
      MireTra.Agnostic.File.FAFileFunctions.createSubDirectoryInPath(sFF);

      String sInFolder = sFF;
      // The name is built from client-supplied task and batch text, so the resolved path is
      // checked before saving. The write is refused with ArgumentException when the path leaves
      // the in folder.
      sFF = MireTra.Agnostic.File.FAFileFunctions.getUniqueName(sFF + "_" + sTaskName + sNewBatchID + sSuffix + ".spb", "");
      if (!isPathInsideFolder(sFF, sInFolder))
      {
        throw new ArgumentException(Languages.getTextLower(LANG.func_noun_batch) + ": " + sNewBatchID);
      }
      xUpload.Save(sFF, SaveOptions.None);
    }

    /// <summary>
    /// Both paths are resolved, and the path must start with the folder plus a separator, compared
    /// without regard to case, with no further separator after that. With folder C:\b\in,
    /// "C:\b\in\x.spb" passes, while "C:\b\in\..\x.spb" (which resolves outside) and
    /// "C:\b\in\s\x.spb" (a subfolder) fail.
    /// </summary>
    private static bool isPathInsideFolder(String sPath, String sFolder)
    {
      String sFullPath = Path.GetFullPath(sPath);
      String sFullFolder = Path.GetFullPath(sFolder);
      if (!sFullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
        sFullFolder += Path.DirectorySeparatorChar;
      return sFullPath.StartsWith(sFullFolder, StringComparison.OrdinalIgnoreCase)
        && sFullPath.IndexOf(Path.DirectorySeparatorChar, sFullFolder.Length) < 0;
    }

    /// <summary>
    /// Imports the XML body once for each task name in the arguments. A name already in use is
    /// replaced by the first free name that incrementNumberAtEndOfString produces from it, and the
    /// result says whether the task was renamed or added.
    /// </summary>
    public XDocument addConfig(HttpListenerRequest hLR, params String[] args)
    {
      if (args.Length == 0)
      {
        return returnMessage(LANG.http_message_no_parameter_supplied);
      }


      XDocument xd = new XDocument();
      XElement xResult = new XElement(Languages.getTextLower(LANG.http_noun_result));

      String sData = "";
      using (var reader = new StreamReader(hLR.InputStream, hLR.ContentEncoding))
      {
        sData = reader.ReadToEnd();
      }

      foreach (String arg in args)
      {
        bool bExists = false;
        if (faTasks.getTaskByName(arg) != null)
        {
          bExists = true;
          FAFormatter.resetIncrementNumber();
        }

        // The body is parsed again for each name, so each import gets its own element tree.
        XElement tXml = XElement.Parse(sData);

        String sNewName = arg;
        if (bExists)
        {
          // Loops until getTaskByName finds no task with the candidate name. The counter was reset
          // above, so candidates start again for each argument.
          while (bExists)
          {
            sNewName = FAFormatter.incrementNumberAtEndOfString(arg);
            if (faTasks.getTaskByName(sNewName) == null)
            {
              break;
            }
          }
          faTasks.importFromXML(tXml, sNewName, false);
        }
        else
        {
          faTasks.importFromXML(tXml, true);
        }
        if (bExists)
        {
          xResult.Add(new XElement(Languages.getText(LANG.func_noun_task), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sNewName), Languages.getText(LANG.func_verb_renamed)));
        }
        else
        {
          xResult.Add(new XElement(Languages.getText(LANG.func_noun_task), new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_task_name), sNewName), Languages.getText(LANG.func_verb_added)));
        }
      }
      xd.Add(xResult);
      return xd;
    }

    /// <summary>
    /// Wraps the formatted message in result and message elements. Handlers use it for errors and
    /// notices.
    /// </summary>
    public override XDocument returnMessage(String sMessage, params String[] args)
    {
      XDocument xd = new XDocument();
      XElement x = new XElement(Languages.getTextLower(LANG.http_noun_result), new XElement(Languages.getText(LANG.func_noun_message), Languages.getTextFormatted(sMessage, args)));
      xd.Add(x);
      return xd;
    }

    #endregion HTTP Functions

  }
}
