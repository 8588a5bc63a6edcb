/*
 * Prints queued files one at a time: each pass moves files from the prepare queue to the process
 * queue, takes the first one as the current file and hands it to a derived class's processFile. A
 * derived class ends each job with printingComplete or printingFailed, which move the file to the
 * post queue and clear the current file. Until then no other file is picked. If processFile
 * throws, the file becomes a bad file and goes through printingFailed. setPrinterSettings turns
 * the configured variables, with any per-file overrides, into an FAPrinterSettings. It also stores
 * the main tray name and paper sources in protected fields for derived classes.
 */
using System;
using MireTra.Native.IPOs;
using System.ComponentModel;
using Microsoft.VisualBasic;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using MireTra.Agnostic;
using MireTra.Agnostic.File;
using MireTra.Native.Files;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Variables;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Diagnostics;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Printing;

namespace MireTra.Native.IPOs.Outputs.Printing {
  public class FAOutput_PrinterBase : FAOutput {
    /// <summary>
    /// The file being printed, or null when idle; workingWhileLoop starts a new file only while
    /// this is null.
    /// </summary>
    private FAFileType fCurrentPrintFile;

    /// <summary>
    /// Main tray name from the last setPrinterSettings call; empty means the printer's default
    /// source is left as is.
    /// </summary>
    protected string sMainPaperTray;
    protected PrinterSettings.PaperSourceCollection pSources;

    /// <summary>
    /// Defaults are one copy, pages from 1 to 0, print to file off with extension "ps", automatic
    /// orientation, and scaling that keeps the aspect ratio.
    /// </summary>
    public FAOutput_PrinterBase(string name, string printerName, FATask t, int iFileLimit = int.MaxValue) : base(name, printerName, t, iFileLimit) {
      addVariable(new FAVariable(LANG.func_var_int_print_copies, "1", FAVariableType.INT));
      addVariable(new FAVariable(LANG.func_var_int_print_from, "1", FAVariableType.INT));
      addVariable(new FAVariable(LANG.func_var_int_print_to, "0", FAVariableType.INT));

      addVariable(new FAVariable(LANG.func_var_bool_print_to_file, "false", FAVariableType.BOOL));
      addVariable(new FAVariable(LANG.func_var_string_print_to_file_path, "", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_duplex_print_duplex, Duplex.Default.ToString(), FAVariableType.DUPLEX));

      addVariable(new FAVariable(LANG.func_var_string_print_paper_source_main, "", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_string_print_paper_size, "", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_string_print_paper_source_first, "", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_string_print_paper_source_last, "", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_string_print_paper_source_middle, "", FAVariableType.STRING));
      
      addVariable(new FAVariable(LANG.func_var_string_print_to_file_ext, "ps", FAVariableType.STRING));
      addVariable(new FAVariable(LANG.func_var_bool_original_document_name_in_spooler, true));

      addVariable(new FAVariable(LANG.func_var_bool_print_portrait, "true", FAVariableType.BOOL));
      addVariable(new FAVariable(LANG.func_var_enum_orientation, FAOrientation.AUTO.ToString(), FAVariableType.ORIENTATION));
      addVariable(new FAVariable(LANG.func_var_enum_scale, FAScaling.SCALE_PRESERVE_RATIO.ToString(), FAVariableType.SCALE));

      addVariable(new FAVariable(LANG.func_var_bool_overwrite, false));

      setPollingInterval(50);
    }

    /// <summary>
    /// A configuration loaded from XML that lacks the orientation or paper size variable gets them
    /// with the same defaults as the other constructor.
    /// </summary>
    public FAOutput_PrinterBase(XElement e) : base(e) {
      if (getVariableByName(LANG.func_var_enum_orientation) == null)
        addVariable(new FAVariable(LANG.func_var_enum_orientation, FAOrientation.AUTO.ToString(), FAVariableType.ORIENTATION));
      if (getVariableByName(LANG.func_var_string_print_paper_size) == null)
        addVariable(new FAVariable(LANG.func_var_string_print_paper_size, "", FAVariableType.STRING));
    }

    #region Process
    protected override void workingWhileLoop(object sender, DoWorkEventArgs e) {
      BackgroundWorker worker = sender as BackgroundWorker;

      moveAllFromPrepareToProcess();

      // A new file is started only when the process queue is unlocked, no file is in progress and
      // at least one file waits.
      if (!isProcessFilesLocked() && getCurrentFile() == null && getProcessFileCount() > 0) {
        trivial(LANG.output_printer_files_to_print_1p, getProcessFileCount().ToString());
        lockProcessFiles();

        setCurrentFile(removeFirstProcessFile());

        information(LANG.output_printer_processing_file_1p, (String)getCurrentFile());
        try {
          // A derived class's processFile does the printing; the base version throws, so that case
          // ends up in the catch below as a bad file.
          processFile(worker, e);
        }
        catch (Exception ex) {
          warning(LANG.output_printer_error_1p, ex.Message);
          development(LANG.output_printer_error_stack_1p, ex.StackTrace);

          // The bad file is built from the failed file's exported variables. It counts as bad and
          // is taken off the file count.
          FABadFile f = new FABadFile(getCurrentFile().exportVariables());
          base.addToBadFileCount(1);
          subtractFromFileCount(1);

          f.setFailureReason(ex.Message);
          f.setFailureReasonDev(ex.StackTrace);
          f.setWithCorrespondingFile(true);

          // The bad file must be made current before printingFailed, because printingFailed casts
          // the current file to FABadFile.
          setCurrentFile(f);
          printingFailed();
        }
        finally {
          // Runs on success and on failure, so the process queue is never left locked after a
          // file.
          unlockProcessFiles();
        }
      }
      
        
      // Both queues are locked only when both are free, and the finally block releases them in
      // reverse order even if a move throws.
      if (!isProcessFilesLocked() && !isPostFilesLocked()) {
        lockProcessFiles(); lockPostFiles();
        try {
          if (getProcessFileCount() > 0 && !cancelPending(sender, e))
            moveAllFromProcessToPost();
          if (getPostFileCount() > 0)
            setCompleted(true);
        }
        catch {
          throw;
        }
        finally {
          unlockPostFiles(); unlockProcessFiles();
        }
      }

      // While any file remains in the counts, wakeUp is called after this pass.
      if (getTotalFileCount() > 0)
        wakeUp();
    }
    #endregion
    
    #region Printer Settings
    public FAFileType getCurrentFile() { return fCurrentPrintFile; }
    public void setCurrentFile(FAFileType f) { fCurrentPrintFile = f; }

    /// <summary>
    /// Logs on the file, adds it to the post queue under the post lock, then clears the current
    /// file so the next pass can start another one.
    /// </summary>
    protected void printingComplete() {
      getCurrentFile().information(LANG.file_log_print_complete);
      lockPostFiles();
      addPostFile(true, getCurrentFile());
      unlockPostFiles();
      important(LANG.file_log_print_complete_1p, getCurrentFile().getOriginalFileName());
      setCurrentFile(null);
      setCompleted(true);
    }
    /// <summary>
    /// The current file must be an FABadFile here, or the casts below throw an
    /// InvalidCastException.
    /// </summary>
    protected void printingFailed() {
      getCurrentFile().information(LANG.file_log_print_failed_2p,
        ((FABadFile)getCurrentFile()).getFailureReason(),
        ((FABadFile)getCurrentFile()).getFailureReasonDev());
      lockPostFiles();
      addPostFile(true, getCurrentFile());
      unlockPostFiles();
      setCurrentFile(null);
      setCompleted(true);
    }
    protected void printingStarting() {
      getCurrentFile().information(LANG.file_log_print_starting);
    }
    protected void printingSpooling() {
      getCurrentFile().information(LANG.file_log_print_spooling);
    }
    /// <summary>
    /// Logs spooling progress at trivial level, for example per page index, while the overload
    /// above logs one information line.
    /// </summary>
    protected void printingSpooling(long lIndex) {
      getCurrentFile().trivial(LANG.file_log_print_spooling_1p, lIndex.ToString());
    }
    #endregion

    // -------------------------- abstract overrideable functions --------------------------

    protected virtual FAPrinterSettings setPrinterSettings(FAFileType f, string sPrinterName) {
      // With a null file, nothing is read from the variables and a plain FAPrinterSettings is
      // returned.
      FAPrinterSettings pSet = new FAPrinterSettings();
      if (f != null) {
        pSet.PrinterName  = sPrinterName;

        int i = 1;
        // Copies below 1 are raised to 1, so a configured 0 or -3 prints one copy.
        short n = (short)getVariableOverride(LANG.func_var_int_print_copies,   f, i);
        pSet.Copies =  (n < 1 ? (short)1 : n);

        // Duplex is applied only if the printer supports it. Otherwise a warning is logged only
        // for Horizontal or Vertical, and Default or Simplex are silently ignored.
        Duplex e = (Duplex) getVariableOverride(LANG.func_var_duplex_print_duplex,     f, Duplex.Default);
        if (pSet.CanDuplex)
          pSet.Duplex = e;
        else if (e == Duplex.Horizontal || e == Duplex.Vertical) {
          warning(LANG.err_printer_no_duplex_2p, getName(), sPrinterName);
          f.warning(LANG.err_printer_no_duplex_2p, getName(), sPrinterName);
        }

        // A page bound is set only when the resolved value is above -1. The configured defaults of
        // 1 and 0 therefore set FromPage to 1 and ToPage to 0.
        i = -1;
        if ((i = getVariableOverride(LANG.func_var_int_print_from, f, i)) > -1)
          pSet.FromPage = i;
        i = -1;
        if ((i = getVariableOverride(LANG.func_var_int_print_to,   f, i)) > -1)
          pSet.ToPage =   i;

        bool b = getVariableOverride(LANG.func_var_bool_print_to_file, f, false);
        String s = getVariableOverride(LANG.func_var_string_print_to_file_path, f, "");
        // Print to file without a folder only logs a warning, and the job prints to the printer as
        // usual.
        if (b && s == "") {
          warning(LANG.err_printer_no_to_file_path);
          f.warning(LANG.err_printer_no_to_file_path);
        }
        else if (b && s != "") {
          pSet.PrintToFile = b;
          // The folder gets a trailing separator (the platform's, unless it already ends in a
          // backslash) so the file name can be joined to it, for example "/out" becomes "/out/".
          if (!s.EndsWith("\\") && !s.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            s += System.IO.Path.DirectorySeparatorChar;

          // The folder is created before the output file name is formed in it.
          FAFileFunctions.createSubDirectoryInPath(s);

          // The extension gets a leading dot if it lacks one, so "ps" becomes ".ps".
          String sExt = getVariableOverride(LANG.func_var_string_print_to_file_ext, f, "ps");
          if (!sExt.StartsWith("."))
            sExt = "." + sExt;
          String sOriginalName = f.getOriginalFileNameWithoutExtension();

          // Folder "/out/", file "invoice" and ".ps" give "/out/invoice.ps". Without overwrite,
          // getUniqueName derives a name that does not clash with an existing file.
          if (getVariableOverride(LANG.func_var_bool_overwrite,  f, false))
            pSet.PrintFileName = s + sOriginalName + sExt;
          else
            pSet.PrintFileName = FAFileFunctions.getUniqueName(s + sOriginalName + sExt);
        }

        sMainPaperTray = getVariableOverride(LANG.func_var_string_print_paper_source_main, f, "");
        pSources = pSet.PaperSources;
        // The localized word for default, compared in lower case, keeps the printer's own tray.
        // Any other name is looked up in the printer's sources, with the current source passed as
        // the third argument.
        if (sMainPaperTray != "" && sMainPaperTray.ToLower() != Languages.getTextLower(LANG.func_noun_default))
          pSet.DefaultPageSettings.PaperSource = FAPrintFunctions.getPaperSource(pSources, sMainPaperTray, pSet.DefaultPageSettings.PaperSource);

        // AUTO leaves orientation to the printer code through print_orient_auto. The two forced
        // values turn that off and fix Landscape.
        FAOrientation enum_print_orient = (FAOrientation) getVariableOverride(LANG.func_var_enum_orientation, f, FAOrientation.AUTO);
        switch (enum_print_orient) {
          case FAOrientation.AUTO:
            pSet.print_orient_auto = true;
            break;
          case FAOrientation.FORCE_PORTRAIT:
            pSet.print_orient_auto = false;
            pSet.DefaultPageSettings.Landscape = false;
            break;
          case FAOrientation.FORCE_LANDSCAPE:
            pSet.print_orient_auto = false;
            pSet.DefaultPageSettings.Landscape = true;
            break;
        }

        // These and the lines down to the spooler name read their overrides from getCurrentFile(),
        // not from f.
        pSet.pdf_autoscale       = getVariableOverride(LANG.func_var_print_pdf_autoresize,      getCurrentFile(), false);
        pSet.pdf_center_y        = getVariableOverride(LANG.func_var_print_pdf_center_y,        getCurrentFile(), false);
        pSet.pdf_center_x        = getVariableOverride(LANG.func_var_print_pdf_center_x,        getCurrentFile(), false);
        pSet.pdf_match_page_size = getVariableOverride(LANG.func_var_print_pdf_match_paper_size, getCurrentFile(), false);
        String s_print_paper_sz = getVariableOverride(LANG.func_var_string_print_paper_size, getCurrentFile(), "");
        // A paper size is set only for a name other than empty or the localized default, looked up
        // on this printer by name.
        if (s_print_paper_sz != "" && s_print_paper_sz.ToLower() != Languages.getTextLower(LANG.func_noun_default))
          pSet.DefaultPageSettings.PaperSize = FAPrintFunctions.getPaperSizeByName(pSet.PrinterName, s_print_paper_sz);

        // The spooler shows the original file name by default, or the current working file name
        // when the option is off, both without extension.
        if (getVariableOverride(LANG.func_var_bool_original_document_name_in_spooler, getCurrentFile(), true))
          pSet.document_spooler_name = getCurrentFile().getOriginalFileNameWithoutExtension();
        else
          pSet.document_spooler_name = getCurrentFile().getCurrentFileNameWithoutExtension();

      }

      return pSet;
    }

    #region PrinterWorker

    protected virtual void processFile(BackgroundWorker worker, DoWorkEventArgs e) {
      throw new FAError_UnimplementedInheretedFunction();
    }
    /// <summary>
    /// These three match the PrintDocument event signatures, and each derived class must supply its
    /// own, since the base versions throw FAError_UnimplementedInheretedFunction.
    /// </summary>
    protected virtual void BeginPrint(object sender, PrintEventArgs e) {
      throw new FAError_UnimplementedInheretedFunction();
    }
    protected virtual void QueryPageSettings(object sender, QueryPageSettingsEventArgs e) {
      throw new FAError_UnimplementedInheretedFunction();
    }
    protected virtual void PrintPage(object sender, PrintPageEventArgs e) {
      throw new FAError_UnimplementedInheretedFunction();
    }
    #endregion

  }
}
