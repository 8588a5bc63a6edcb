/*
 * Entry point and flavour setup for a Windows service. Main restarts a log file, fills the shared
 * branding through Family, and passes the arguments plus a local or a remote service object to
 * FAServiceRunner. With no arguments or several it builds a local service, and a single "/r"
 * builds a remote one. Any other single argument is paired with this executable's path, and both
 * services stay null. The task handler loads its licence, and each Business task checks in
 * validateTaskType that its input, process and output counts and types fit the licence. New task
 * templates link a watch folder through a batch sorter to printer, PDF, failed, archive and
 * clean-up outputs.
 */
using System;
using MireTra.Agnostic;
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Net;
using MireTra.Native.Net;
using MireTra.Native.Service;
using System.ServiceProcess;
using MireTra.Native.Branding;
using MireTra.Native.Tasks;
using System.Configuration.Install;
using System.ComponentModel;
using MireTra.Agnostic.Error;
using MireTra.Native;
using MireTra.Native.Utility;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.IPOs.Outputs.Printing;
using MireTra.Native.IPOs.Outputs;
using System.Xml.Linq;
using System.IO;
using System.Security;
using MireTra.Native.IPOs;

namespace SilentPrint{
    static class Program{
        
        static void Main(string[] args){

			// Deleting first limits the log to the current run, since every later write appends to
			// it.
			if(File.Exists("sp3service.log") == true){
                File.Delete("sp3service.log");
            }

			File.AppendAllText("sp3service.log", "\n\rArg count: " + args.Length);
			foreach(string sArg in args){
				File.AppendAllText("sp3service.log", "\n\r" + sArg);
			}

            // Must run before any service or installer reads MireTra_Flavour_Detail, whose names
            // are empty until then.
            Family.setFlavourDetails();

            File.AppendAllText("sp3service.log", "\n\rFlavour Set");

            FALocalService_SilentPrint_Business s = null;
            FARemoteService_SilentPrint_Business r = null;

            // A null args array falls to the else branch and builds a local service.
            if( args != null && args.Length == 1 ){

                if( args[0].ToLower() == "/r" ){
                    r = FAFlavours.getNewRemoteService();
                }else{
                    // Neither service is created on this path. The runner gets the original
                    // argument with the executable's path added as a second element.
                    args = new string[] { args[0], FAProcessFunctions.getCurrentExecutablePath() };
                }
                
            }else{ 
                File.AppendAllText("sp3service.log", "\n\rGetting new Service");
                s = FAFlavours.getNewLocalService();
            }

            File.AppendAllText("sp3service.log", "\n\rService runner...");
            FAServiceRunner.Run( args, s, r);
            File.AppendAllText("sp3service.log", "\n\rFlavour Set");
        }
    }

    /// <summary>
    /// Installs as LocalSystem with automatic start. Its names come from MireTra_Flavour_Detail,
    /// which holds empty strings until Family.setFlavourDetails has run.
    /// </summary>
    [RunInstaller(true)]
    public class FAServiceInstaller : Installer{
        public FAServiceInstaller(){
           
            ServiceProcessInstaller spi = new ServiceProcessInstaller();
            ServiceInstaller sv = new ServiceInstaller();

            spi.Account = ServiceAccount.LocalSystem;

            sv.DisplayName = MireTra_Flavour_Detail.getDisplayName();
            sv.ServiceName = MireTra_Flavour_Detail.getServiceName();
            sv.Description = MireTra_Flavour_Detail.getDescription();
            sv.StartType = ServiceStartMode.Automatic;

            Installers.Add(spi);
            Installers.Add(sv);
            
        }
    }

    public static class FAFlavours{
        
        /// <summary>
        /// Each factory sets the branding itself so it is in place even when Main has not run.
        /// Family's bSet flag turns repeat calls into no-ops.
        /// </summary>
        public static FALocalService_SilentPrint_Business getNewLocalService(){
            
            Family.setFlavourDetails();
            return new FALocalService_SilentPrint_Business();

        }
        public static FARemoteService_SilentPrint_Business getNewRemoteService(){

            Family.setFlavourDetails();
            return new FARemoteService_SilentPrint_Business();

        }
    }
 
    public class FALocalService_SilentPrint_Business : FALocalService{
        /// <summary>
        /// The local service is built with its own new remote service instance and the family
        /// service name.
        /// </summary>
        public FALocalService_SilentPrint_Business() : base(new FARemoteService_SilentPrint_Business(), Family.getFamilyServiceName()){}
    }
    public class FARemoteService_SilentPrint_Business : FARemoteService_MireTra{
        public FARemoteService_SilentPrint_Business() : base(new FATaskHandler_SP_Business(), 0){}
    }
    class FATaskHandler_SP_Business : FATaskHandler_Restricted{

        public FATaskHandler_SP_Business() : base (40, 1,1){
            addIncompatibleSoftware("silentprintv2");
        }

        /// <summary>
        /// Accepts only Business tasks and forwards them to the base addTask with false as its
        /// second argument.
        /// </summary>
        public bool addTask(FATask_SP_Business i){
            return base.addTask((FATask)i, false);
        }
        
        /// <summary>
        /// Builds the salt and product ID as SecureStrings one character at a time. Both reach
        /// establishLicence before loadLicence runs.
        /// </summary>
        protected override void load(){

            SecureString ChoosenSalt = new SecureString();
            foreach(char c in "LICENCE_SALT_PLACEHOLDER"){
                ChoosenSalt.AppendChar(c);
            }

            SecureString PID = new SecureString();
            PID.AppendChar('F');
            PID.AppendChar('A');
            PID.AppendChar('_');
            PID.AppendChar('S');
            PID.AppendChar('P');
            PID.AppendChar('3');
            PID.AppendChar('_');
            PID.AppendChar('2');

            establishLicence(PID, ChoosenSalt);
            loadLicence();
        }
        protected override void loadReservedTaskTemplates(){
            addReservedTaskTemplate(new FAReservedTask[]{ new FALogArchivist() });
        }
        /// <summary>
        /// Tasks read from XML come back as FATask_SP_Business, which the casts in getTask and
        /// getTaskByName rely on.
        /// </summary>
        protected override FATask importTask(XElement n, string sNewName){
            return new FATask_SP_Business(n, sNewName);
        }
        public FATask_SP_Business getTask(int index){
            return (FATask_SP_Business)lTasks[index];
        }
        public FATask_SP_Business[] getAllTasks(){
            return convertArrayToFlavour(base.getAllTasks());
        }
        public FATask_SP_Business getTaskByName(string name){
            return (FATask_SP_Business)base.getTaskByName(name);
        }
        /// <summary>
        /// Array.ConvertAll applies a direct cast to each element, so any task of another type
        /// throws InvalidCastException.
        /// </summary>
        public FATask_SP_Business[] convertArrayToFlavour(FATask[] t){
            return Array.ConvertAll(t, new Converter<FATask, FATask_SP_Business>(convertToFlavour));
        }
        public FATask_SP_Business convertToFlavour(FATask t){
            return (FATask_SP_Business)t;
        }
        public override string getTaskTemplateName(){
            return typeof(FATask_SP_Business).Name;
        }
        public override FATask getTaskTemplate(string sName){
            return new FATask_SP_Business(sName);
        }
        public override FATask getTaskTemplateWithPathSuffix(string sName, string sSuffix, bool bIncrementOptionals = false){
            return new FATask_SP_Business(sName, sSuffix);
        }
    }
    public class FATask_SP_Business : FATask {

        /// <summary>
        /// File cap for the watch-folder input. validateTaskType rejects any FAInput_Folder whose
        /// limit is above it.
        /// </summary>
        const int iInLimit = 50;


        public FATask_SP_Business(string sName, FAInputHandler i, FAProcessHandler p, FAOutputHandler o) :
            base(sName, i, p, o, false, false, false){}
        public FATask_SP_Business(XElement x, string sNewTaskName) : base(x, sNewTaskName){ }
        public FATask_SP_Business(XElement x) : base(x) { }
        /// <summary>
        /// The default template uses two inputs, one process and five outputs, which fits the
        /// counts validateTaskType allows.
        /// </summary>
        public FATask_SP_Business(string sName) :
            base(sName, new FAInputHandler(), new FAProcessHandler(), new FAOutputHandler(), false, false, false){
            getInputHandler().addInput(new FAInput_Folder("Watch Folder", @"C:\in\", true, this, iInLimit));
            getInputHandler().addInput(new FAInput_ServerBatch("Manual Batch In", this, Int32.MaxValue));

            getProcessHandler().addProcess(new FAProcess_BatchFileSort("Batch Sorter", this, Int32.MaxValue));

            getOutputHandler().addOutput(new FAOutput_PrinterCombi("Printer", "Your Full Printer Name Here", this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_ConvertToPDF("ToPDF", @"C:\pdf\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_FailedFolder("Failed Files", @"C:\fail\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_Folder("Archive", @"C:\out\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_DeleteFromPending("Clean Up", this, Int32.MaxValue));

        }
        /// <summary>
        /// Same layout as the default template, with the suffix added as a subfolder to every path;
        /// suffix "A" gives C:\in\A\. When bIncrementOptionals is true, the suffix is also appended
        /// to the printer name after a space.
        /// </summary>
        public FATask_SP_Business(string sName, string sPathSuffix, bool bIncrementOptionals = false) :
           base(sName, new FAInputHandler(), new FAProcessHandler(), new FAOutputHandler(), false, false, false){

            getInputHandler().addInput(new FAInput_Folder("Watch Folder", @"C:\in\" + sPathSuffix + @"\", true, this, iInLimit));
            getInputHandler().addInput(new FAInput_ServerBatch("Manual Batch In", this, Int32.MaxValue));

            getProcessHandler().addProcess(new FAProcess_BatchFileSort("Batch Sorter", this, Int32.MaxValue));

            string s = "Your Full Printer Name Here";
            if( bIncrementOptionals ){
                s = s + " " + sPathSuffix;

            }

            getOutputHandler().addOutput(new FAOutput_PrinterCombi("Printer", s, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_ConvertToPDF("ToPDF", @"C:\pdf\" + sPathSuffix + @"\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_FailedFolder("Failed Files", @"C:\fail\" + sPathSuffix + @"\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_Folder("Archive", @"C:\out\" + sPathSuffix + @"\", false, this, Int32.MaxValue));
            getOutputHandler().addOutput(new FAOutput_DeleteFromPending("Clean Up", this, Int32.MaxValue));
        }

        /// <summary>
        /// Licence rules for a Business task: at most 1 process, 2 inputs and 5 outputs besides the
        /// prepper the unlicensed state adds. Every IPO must be one of the listed types. The output
        /// order is also checked against FAOutput_Prepper. Any breach throws
        /// FAError_Licence_Type_Missmatch naming the task.
        /// </summary>
        protected override void validateTaskType(){
            // The base class checks run first, and any exception they throw stops these checks.
            base.validateTaskType();

            //process count
            if(getProcessHandler() != null && getProcessHandler().getProcessCount() > 1){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            //input count
            if(getInputHandler().getInputCount() > 2){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            //output count
            if(getOutputHandler().getOutputCount() - (getOutputHandler().hasPrepper() ? 1 : 0) > 5){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            Type[] tIn = { typeof(FAInput_Folder), typeof(FAInput_ServerBatch)};
            if(!FALicenceFunctions.IPOHandlerMatchesIPOArray(getInputHandler(), tIn)){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            Type[] tPro= { typeof(FAProcess_BatchFileSort)};
            if(!FALicenceFunctions.IPOHandlerMatchesIPOArray(getProcessHandler(), tPro)){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            Type[] tOut= {
                typeof(FAOutput_Prepper),
                typeof(FAOutput_PrinterCombi),
                typeof(FAOutput_ConvertToPDF),
                typeof(FAOutput_Folder),
                typeof(FAOutput_FailedFolder),
                typeof(FAOutput_DeleteFromPending),
                typeof(FAOutput_Email)
            };

            // Checked separately from the type list, which only limits which output types may
            // appear.
            if(!FALicenceFunctions.IPOEnsureFirst(getOutputHandler(), new Type[]{typeof(FAOutput_Prepper)})){
                throw new FAError_Licence_Type_Missmatch(getName());
            }

            if(!FALicenceFunctions.IPOHandlerMatchesIPOArray(getOutputHandler(), tOut)){
                throw new FAError_Licence_Type_Missmatch(getName());
            }



            //IO specifics

            foreach(FAIPO i in getInputHandler().getIPOs())
            {
                // Compares exact types, so the limit applies only to objects whose type is
                // FAInput_Folder itself.
                if(i.GetType() == typeof(FAInput_Folder) && i.getFileLimit() > iInLimit){
                    throw new FAError_Licence_Type_Missmatch(getName());
                }
            }
        }
    }
    public static class Family{

        /// <summary>
        /// Makes setFlavourDetails take effect once per process. Later calls keep the values from
        /// the first call.
        /// </summary>
        static bool bSet = false;
        public static void setFlavourDetails(){

            if(!bSet){

                MireTra_Flavour_Detail.setFlavourDetail(
                    getFamilyServiceName(),
                    getFamilyServiceName(),
                    getFamilyServiceDisplayName(),
                    String.Format("{0}.{1}.{2}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build),
                    "https://www.support-portal.example/user_account/support.asp",
                    64, MireTra_Flavour_Detail.iConstBaseMillisecondWait,
                    getFamilyServiceDescription()
                );

                bSet = true;
            }

        }
        public static FARemoteFamilyType getFamilyType()
        {
            // Groups three remote service variant names under the family name and port.
            return new FARemoteFamilyType("SilentPrint3",getFamilyPort(), new string[]{

                "FARemoteService_SilentPrint_Enterprise",
                "FARemoteService_SilentPrint_Office",
                "FARemoteService_SilentPrint_Business"
            });
        }
        
        public static string getFamilyServiceName()
        {
            return "SilentPrint3";
        }
        public static string getFamilyServiceDisplayName()
        {
            // The display name and the description both build on the service name, so changing it
            // renames all three.
            return getFamilyServiceName() + " Service";
        }
        public static string getFamilyServiceDescription()
        {
            return "The " + getFamilyServiceDisplayName() + " monitors specified folders for supported file types and prints to designated printers.";
        }
        public static int getFamilyPort()
        {
            return 0;
        }
    }
}
