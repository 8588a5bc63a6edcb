namespace MireTra.Agnostic.Lang {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LANG {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LANG() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MireTra.Agnostic.Languages.LANG", typeof(LANG).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string cfg_desc_memory {
            get {
                return ResourceManager.GetString("cfg_desc_memory", resourceCulture);
            }
        }
        
        public static string cfg_desc_port {
            get {
                return ResourceManager.GetString("cfg_desc_port", resourceCulture);
            }
        }
        
        public static string cfg_desc_port_walker {
            get {
                return ResourceManager.GetString("cfg_desc_port_walker", resourceCulture);
            }
        }
        
        public static string cfg_desc_proxy {
            get {
                return ResourceManager.GetString("cfg_desc_proxy", resourceCulture);
            }
        }
        
        public static string cfg_desc_reserved {
            get {
                return ResourceManager.GetString("cfg_desc_reserved", resourceCulture);
            }
        }
        
        public static string dev_log_mem_max_delete_1p {
            get {
                return ResourceManager.GetString("dev_log_mem_max_delete_1p", resourceCulture);
            }
        }
        
        public static string dev_log_message_1p {
            get {
                return ResourceManager.GetString("dev_log_message_1p", resourceCulture);
            }
        }
        
        public static string dev_log_method_count_2p {
            get {
                return ResourceManager.GetString("dev_log_method_count_2p", resourceCulture);
            }
        }
        
        public static string dev_log_stack_1p {
            get {
                return ResourceManager.GetString("dev_log_stack_1p", resourceCulture);
            }
        }
        
        public static string dev_stack_line_2p {
            get {
                return ResourceManager.GetString("dev_stack_line_2p", resourceCulture);
            }
        }
        
        public static string dev_stack_new_max_1p {
            get {
                return ResourceManager.GetString("dev_stack_new_max_1p", resourceCulture);
            }
        }
        
        public static string err_background_worker_not_cancelled {
            get {
                return ResourceManager.GetString("err_background_worker_not_cancelled", resourceCulture);
            }
        }
        
        public static string err_background_worker_not_cancelled_2p {
            get {
                return ResourceManager.GetString("err_background_worker_not_cancelled_2p", resourceCulture);
            }
        }
        
        public static string err_beta_expired {
            get {
                return ResourceManager.GetString("err_beta_expired", resourceCulture);
            }
        }
        
        public static string err_credentials_invalid {
            get {
                return ResourceManager.GetString("err_credentials_invalid", resourceCulture);
            }
        }
        
        public static string err_credentials_not_found {
            get {
                return ResourceManager.GetString("err_credentials_not_found", resourceCulture);
            }
        }
        
        public static string err_credentials_not_set {
            get {
                return ResourceManager.GetString("err_credentials_not_set", resourceCulture);
            }
        }
        
        public static string err_does_not_belong_in_batch_1p {
            get {
                return ResourceManager.GetString("err_does_not_belong_in_batch_1p", resourceCulture);
            }
        }
        
        public static string err_Empty_Param_1p {
            get {
                return ResourceManager.GetString("err_Empty_Param_1p", resourceCulture);
            }
        }
        
        public static string err_file_cannot_be_moved_2p {
            get {
                return ResourceManager.GetString("err_file_cannot_be_moved_2p", resourceCulture);
            }
        }
        
        public static string err_file_copied_but_not_deleted {
            get {
                return ResourceManager.GetString("err_file_copied_but_not_deleted", resourceCulture);
            }
        }
        
        public static string err_file_open_error {
            get {
                return ResourceManager.GetString("err_file_open_error", resourceCulture);
            }
        }
        
        public static string err_file_read_error_3p {
            get {
                return ResourceManager.GetString("err_file_read_error_3p", resourceCulture);
            }
        }
        
        public static string err_http_exception_3p {
            get {
                return ResourceManager.GetString("err_http_exception_3p", resourceCulture);
            }
        }
        
        public static string err_imported_task_exception_3p {
            get {
                return ResourceManager.GetString("err_imported_task_exception_3p", resourceCulture);
            }
        }
        
        public static string err_imported_type_missing_1p {
            get {
                return ResourceManager.GetString("err_imported_type_missing_1p", resourceCulture);
            }
        }
        
        public static string err_incompatible_software_running_1p {
            get {
                return ResourceManager.GetString("err_incompatible_software_running_1p", resourceCulture);
            }
        }
        
        public static string err_incorrect_file_type_3p {
            get {
                return ResourceManager.GetString("err_incorrect_file_type_3p", resourceCulture);
            }
        }
        
        public static string err_input_file_dev_exception_2p {
            get {
                return ResourceManager.GetString("err_input_file_dev_exception_2p", resourceCulture);
            }
        }
        
        public static string err_input_file_exception_2p {
            get {
                return ResourceManager.GetString("err_input_file_exception_2p", resourceCulture);
            }
        }
        
        public static string err_invalid_file_in_batch_2p {
            get {
                return ResourceManager.GetString("err_invalid_file_in_batch_2p", resourceCulture);
            }
        }
        
        public static string err_ipo_limit_exceeded_2p {
            get {
                return ResourceManager.GetString("err_ipo_limit_exceeded_2p", resourceCulture);
            }
        }
        
        public static string err_ipos_not_stopped {
            get {
                return ResourceManager.GetString("err_ipos_not_stopped", resourceCulture);
            }
        }
        
        public static string err_item_doesnt_exist_1p {
            get {
                return ResourceManager.GetString("err_item_doesnt_exist_1p", resourceCulture);
            }
        }
        
        public static string err_lic_check_error_2p {
            get {
                return ResourceManager.GetString("err_lic_check_error_2p", resourceCulture);
            }
        }
        
        public static string err_lic_no_internet {
            get {
                return ResourceManager.GetString("err_lic_no_internet", resourceCulture);
            }
        }
        
        public static string err_lic_no_internet__revert_trial {
            get {
                return ResourceManager.GetString("err_lic_no_internet__revert_trial", resourceCulture);
            }
        }
        
        public static string err_licence_date_mistmatch {
            get {
                return ResourceManager.GetString("err_licence_date_mistmatch", resourceCulture);
            }
        }
        
        public static string err_licence_digi_print_empty {
            get {
                return ResourceManager.GetString("err_licence_digi_print_empty", resourceCulture);
            }
        }
        
        public static string err_licence_import_bad {
            get {
                return ResourceManager.GetString("err_licence_import_bad", resourceCulture);
            }
        }
        
        public static string err_licence_invalid {
            get {
                return ResourceManager.GetString("err_licence_invalid", resourceCulture);
            }
        }
        
        public static string err_licence_not_found {
            get {
                return ResourceManager.GetString("err_licence_not_found", resourceCulture);
            }
        }
        
        public static string err_licence_null {
            get {
                return ResourceManager.GetString("err_licence_null", resourceCulture);
            }
        }
        
        public static string err_licence_up_null {
            get {
                return ResourceManager.GetString("err_licence_up_null", resourceCulture);
            }
        }
        
        public static string err_log_empty_or_not_found_1p {
            get {
                return ResourceManager.GetString("err_log_empty_or_not_found_1p", resourceCulture);
            }
        }
        
        public static string err_log_read_1p {
            get {
                return ResourceManager.GetString("err_log_read_1p", resourceCulture);
            }
        }
        
        public static string err_No_Error {
            get {
                return ResourceManager.GetString("err_No_Error", resourceCulture);
            }
        }
        
        public static string err_No_Function {
            get {
                return ResourceManager.GetString("err_No_Function", resourceCulture);
            }
        }
        
        public static string err_Non_Unique_Name_1p {
            get {
                return ResourceManager.GetString("err_Non_Unique_Name_1p", resourceCulture);
            }
        }
        
        public static string err_object_null_1p {
            get {
                return ResourceManager.GetString("err_object_null_1p", resourceCulture);
            }
        }
        
        public static string err_parameter_invalid_1p {
            get {
                return ResourceManager.GetString("err_parameter_invalid_1p", resourceCulture);
            }
        }
        
        public static string err_parameter_invalid_2p {
            get {
                return ResourceManager.GetString("err_parameter_invalid_2p", resourceCulture);
            }
        }
        
        public static string err_printer_no_duplex_2p {
            get {
                return ResourceManager.GetString("err_printer_no_duplex_2p", resourceCulture);
            }
        }
        
        public static string err_printer_no_to_file_path {
            get {
                return ResourceManager.GetString("err_printer_no_to_file_path", resourceCulture);
            }
        }
        
        public static string err_printer_wrong_tray_2p {
            get {
                return ResourceManager.GetString("err_printer_wrong_tray_2p", resourceCulture);
            }
        }
        
        public static string err_reading_log_not_deleted {
            get {
                return ResourceManager.GetString("err_reading_log_not_deleted", resourceCulture);
            }
        }
        
        public static string err_reading_log_not_deleted_retry {
            get {
                return ResourceManager.GetString("err_reading_log_not_deleted_retry", resourceCulture);
            }
        }
        
        public static string err_software_already_running_1p {
            get {
                return ResourceManager.GetString("err_software_already_running_1p", resourceCulture);
            }
        }
        
        public static string err_sql_proc_execution_3p {
            get {
                return ResourceManager.GetString("err_sql_proc_execution_3p", resourceCulture);
            }
        }
        
        public static string err_sql_proc_parameters_3p {
            get {
                return ResourceManager.GetString("err_sql_proc_parameters_3p", resourceCulture);
            }
        }
        
        public static string err_stack_too_long_2p {
            get {
                return ResourceManager.GetString("err_stack_too_long_2p", resourceCulture);
            }
        }
        
        public static string err_task_count_not_supported {
            get {
                return ResourceManager.GetString("err_task_count_not_supported", resourceCulture);
            }
        }
        
        public static string err_task_import_null {
            get {
                return ResourceManager.GetString("err_task_import_null", resourceCulture);
            }
        }
        
        public static string err_task_import_reserved {
            get {
                return ResourceManager.GetString("err_task_import_reserved", resourceCulture);
            }
        }
        
        public static string err_task_licence_mismatch_1p {
            get {
                return ResourceManager.GetString("err_task_licence_mismatch_1p", resourceCulture);
            }
        }
        
        public static string err_task_not_recognised_1p {
            get {
                return ResourceManager.GetString("err_task_not_recognised_1p", resourceCulture);
            }
        }
        
        public static string err_thread_depth {
            get {
                return ResourceManager.GetString("err_thread_depth", resourceCulture);
            }
        }
        
        public static string err_type_mismatch_2p {
            get {
                return ResourceManager.GetString("err_type_mismatch_2p", resourceCulture);
            }
        }
        
        public static string err_type_not_found_1p {
            get {
                return ResourceManager.GetString("err_type_not_found_1p", resourceCulture);
            }
        }
        
        public static string err_wrong_files_returned_from_batch {
            get {
                return ResourceManager.GetString("err_wrong_files_returned_from_batch", resourceCulture);
            }
        }
        
        public static string file_log_adding_to_batch_escrow {
            get {
                return ResourceManager.GetString("file_log_adding_to_batch_escrow", resourceCulture);
            }
        }
        
        public static string file_log_adding_to_batch_escrow_orphan {
            get {
                return ResourceManager.GetString("file_log_adding_to_batch_escrow_orphan", resourceCulture);
            }
        }
        
        public static string file_log_adding_to_batch_index_1p {
            get {
                return ResourceManager.GetString("file_log_adding_to_batch_index_1p", resourceCulture);
            }
        }
        
        public static string file_log_adding_to_batch_name_1p {
            get {
                return ResourceManager.GetString("file_log_adding_to_batch_name_1p", resourceCulture);
            }
        }
        
        public static string file_log_bad_2p {
            get {
                return ResourceManager.GetString("file_log_bad_2p", resourceCulture);
            }
        }
        
        public static string file_log_bad_message_inner_1p {
            get {
                return ResourceManager.GetString("file_log_bad_message_inner_1p", resourceCulture);
            }
        }
        
        public static string file_log_bad_stack_1p {
            get {
                return ResourceManager.GetString("file_log_bad_stack_1p", resourceCulture);
            }
        }
        
        public static string file_log_bad_stack_inner_1p {
            get {
                return ResourceManager.GetString("file_log_bad_stack_inner_1p", resourceCulture);
            }
        }
        
        public static string file_log_batch_escrow_adding {
            get {
                return ResourceManager.GetString("file_log_batch_escrow_adding", resourceCulture);
            }
        }
        
        public static string file_log_batch_escrow_adding_as_batch {
            get {
                return ResourceManager.GetString("file_log_batch_escrow_adding_as_batch", resourceCulture);
            }
        }
        
        public static string file_log_batch_escrow_already_exists {
            get {
                return ResourceManager.GetString("file_log_batch_escrow_already_exists", resourceCulture);
            }
        }
        
        public static string file_log_batch_escrow_ignoring {
            get {
                return ResourceManager.GetString("file_log_batch_escrow_ignoring", resourceCulture);
            }
        }
        
        public static string file_log_copy_attempt_1p {
            get {
                return ResourceManager.GetString("file_log_copy_attempt_1p", resourceCulture);
            }
        }
        
        public static string file_log_copy_exists_rename_1p {
            get {
                return ResourceManager.GetString("file_log_copy_exists_rename_1p", resourceCulture);
            }
        }
        
        public static string file_log_copy_fail_1p {
            get {
                return ResourceManager.GetString("file_log_copy_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_copy_success_1p {
            get {
                return ResourceManager.GetString("file_log_copy_success_1p", resourceCulture);
            }
        }
        
        public static string file_log_created {
            get {
                return ResourceManager.GetString("file_log_created", resourceCulture);
            }
        }
        
        public static string file_log_created_1p {
            get {
                return ResourceManager.GetString("file_log_created_1p", resourceCulture);
            }
        }
        
        public static string file_log_delayed_index_1p {
            get {
                return ResourceManager.GetString("file_log_delayed_index_1p", resourceCulture);
            }
        }
        
        public static string file_log_delete_attempt {
            get {
                return ResourceManager.GetString("file_log_delete_attempt", resourceCulture);
            }
        }
        
        public static string file_log_delete_fail {
            get {
                return ResourceManager.GetString("file_log_delete_fail", resourceCulture);
            }
        }
        
        public static string file_log_delete_fail_1p {
            get {
                return ResourceManager.GetString("file_log_delete_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_delete_not_exist {
            get {
                return ResourceManager.GetString("file_log_delete_not_exist", resourceCulture);
            }
        }
        
        public static string file_log_delete_old_fail_1p {
            get {
                return ResourceManager.GetString("file_log_delete_old_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_delete_pending_fail_1p {
            get {
                return ResourceManager.GetString("file_log_delete_pending_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_delete_success {
            get {
                return ResourceManager.GetString("file_log_delete_success", resourceCulture);
            }
        }
        
        public static string file_log_departed {
            get {
                return ResourceManager.GetString("file_log_departed", resourceCulture);
            }
        }
        
        public static string file_log_duplicate_in_IO_2p {
            get {
                return ResourceManager.GetString("file_log_duplicate_in_IO_2p", resourceCulture);
            }
        }
        
        public static string file_log_end_of_outputs {
            get {
                return ResourceManager.GetString("file_log_end_of_outputs", resourceCulture);
            }
        }
        
        public static string file_log_end_of_outputs_1p {
            get {
                return ResourceManager.GetString("file_log_end_of_outputs_1p", resourceCulture);
            }
        }
        
        public static string file_log_end_of_processes {
            get {
                return ResourceManager.GetString("file_log_end_of_processes", resourceCulture);
            }
        }
        
        public static string file_log_entered_1p {
            get {
                return ResourceManager.GetString("file_log_entered_1p", resourceCulture);
            }
        }
        
        public static string file_log_entered_IO_2p {
            get {
                return ResourceManager.GetString("file_log_entered_IO_2p", resourceCulture);
            }
        }
        
        public static string file_log_error_access_exception_2p {
            get {
                return ResourceManager.GetString("file_log_error_access_exception_2p", resourceCulture);
            }
        }
        
        public static string file_log_error_not_exist_1p {
            get {
                return ResourceManager.GetString("file_log_error_not_exist_1p", resourceCulture);
            }
        }
        
        public static string file_log_file_match_output_1p {
            get {
                return ResourceManager.GetString("file_log_file_match_output_1p", resourceCulture);
            }
        }
        
        public static string file_log_folder_create_failure_1p {
            get {
                return ResourceManager.GetString("file_log_folder_create_failure_1p", resourceCulture);
            }
        }
        
        public static string file_log_folder_create_skipped_1p {
            get {
                return ResourceManager.GetString("file_log_folder_create_skipped_1p", resourceCulture);
            }
        }
        
        public static string file_log_folder_create_success_1p {
            get {
                return ResourceManager.GetString("file_log_folder_create_success_1p", resourceCulture);
            }
        }
        
        public static string file_log_formatting_page {
            get {
                return ResourceManager.GetString("file_log_formatting_page", resourceCulture);
            }
        }
        
        public static string file_log_move_attempt_1p {
            get {
                return ResourceManager.GetString("file_log_move_attempt_1p", resourceCulture);
            }
        }
        
        public static string file_log_move_fail_1p {
            get {
                return ResourceManager.GetString("file_log_move_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_move_success_1p {
            get {
                return ResourceManager.GetString("file_log_move_success_1p", resourceCulture);
            }
        }
        
        public static string file_log_original_log_cleanup_error_1p {
            get {
                return ResourceManager.GetString("file_log_original_log_cleanup_error_1p", resourceCulture);
            }
        }
        
        public static string file_log_original_log_dump {
            get {
                return ResourceManager.GetString("file_log_original_log_dump", resourceCulture);
            }
        }
        
        public static string file_log_original_log_dump_end {
            get {
                return ResourceManager.GetString("file_log_original_log_dump_end", resourceCulture);
            }
        }
        
        public static string file_log_original_log_dump_error_1p {
            get {
                return ResourceManager.GetString("file_log_original_log_dump_error_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_complete {
            get {
                return ResourceManager.GetString("file_log_print_complete", resourceCulture);
            }
        }
        
        public static string file_log_print_complete_1p {
            get {
                return ResourceManager.GetString("file_log_print_complete_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_failed_2p {
            get {
                return ResourceManager.GetString("file_log_print_failed_2p", resourceCulture);
            }
        }
        
        public static string file_log_print_first_page_1p {
            get {
                return ResourceManager.GetString("file_log_print_first_page_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_last_pages_1p {
            get {
                return ResourceManager.GetString("file_log_print_last_pages_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_middle_pages_1p {
            get {
                return ResourceManager.GetString("file_log_print_middle_pages_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_spooling {
            get {
                return ResourceManager.GetString("file_log_print_spooling", resourceCulture);
            }
        }
        
        public static string file_log_print_spooling_1p {
            get {
                return ResourceManager.GetString("file_log_print_spooling_1p", resourceCulture);
            }
        }
        
        public static string file_log_print_starting {
            get {
                return ResourceManager.GetString("file_log_print_starting", resourceCulture);
            }
        }
        
        public static string file_log_read_variable_2p {
            get {
                return ResourceManager.GetString("file_log_read_variable_2p", resourceCulture);
            }
        }
        
        public static string file_log_retry_1p {
            get {
                return ResourceManager.GetString("file_log_retry_1p", resourceCulture);
            }
        }
        
        public static string file_log_safe_fail_1p {
            get {
                return ResourceManager.GetString("file_log_safe_fail_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_add_2p {
            get {
                return ResourceManager.GetString("file_log_var_add_2p", resourceCulture);
            }
        }
        
        public static string file_log_var_add_attempt_2p {
            get {
                return ResourceManager.GetString("file_log_var_add_attempt_2p", resourceCulture);
            }
        }
        
        public static string file_log_var_check_false_1p {
            get {
                return ResourceManager.GetString("file_log_var_check_false_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_check_true_1p {
            get {
                return ResourceManager.GetString("file_log_var_check_true_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_clear {
            get {
                return ResourceManager.GetString("file_log_var_clear", resourceCulture);
            }
        }
        
        public static string file_log_var_count_1p {
            get {
                return ResourceManager.GetString("file_log_var_count_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_del_1p {
            get {
                return ResourceManager.GetString("file_log_var_del_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_del_attempt_1p {
            get {
                return ResourceManager.GetString("file_log_var_del_attempt_1p", resourceCulture);
            }
        }
        
        public static string file_log_var_read_2p {
            get {
                return ResourceManager.GetString("file_log_var_read_2p", resourceCulture);
            }
        }
        
        public static string file_log_var_read_attempt_1p {
            get {
                return ResourceManager.GetString("file_log_var_read_attempt_1p", resourceCulture);
            }
        }
        
        public static string file_log_write_exception_2p {
            get {
                return ResourceManager.GetString("file_log_write_exception_2p", resourceCulture);
            }
        }
        
        public static string func_adjective_asleep {
            get {
                return ResourceManager.GetString("func_adjective_asleep", resourceCulture);
            }
        }
        
        public static string func_adjective_busy {
            get {
                return ResourceManager.GetString("func_adjective_busy", resourceCulture);
            }
        }
        
        public static string func_adjective_daily {
            get {
                return ResourceManager.GetString("func_adjective_daily", resourceCulture);
            }
        }
        
        public static string func_adjective_errored {
            get {
                return ResourceManager.GetString("func_adjective_errored", resourceCulture);
            }
        }
        
        public static string func_adjective_failed {
            get {
                return ResourceManager.GetString("func_adjective_failed", resourceCulture);
            }
        }
        
        public static string func_adjective_in {
            get {
                return ResourceManager.GetString("func_adjective_in", resourceCulture);
            }
        }
        
        public static string func_adjective_incomplete {
            get {
                return ResourceManager.GetString("func_adjective_incomplete", resourceCulture);
            }
        }
        
        public static string func_adjective_loading {
            get {
                return ResourceManager.GetString("func_adjective_loading", resourceCulture);
            }
        }
        
        public static string func_adjective_more {
            get {
                return ResourceManager.GetString("func_adjective_more", resourceCulture);
            }
        }
        
        public static string func_adjective_not_purged {
            get {
                return ResourceManager.GetString("func_adjective_not_purged", resourceCulture);
            }
        }
        
        public static string func_adjective_off {
            get {
                return ResourceManager.GetString("func_adjective_off", resourceCulture);
            }
        }
        
        public static string func_adjective_ok {
            get {
                return ResourceManager.GetString("func_adjective_ok", resourceCulture);
            }
        }
        
        public static string func_adjective_on {
            get {
                return ResourceManager.GetString("func_adjective_on", resourceCulture);
            }
        }
        
        public static string func_adjective_out {
            get {
                return ResourceManager.GetString("func_adjective_out", resourceCulture);
            }
        }
        
        public static string func_adjective_purged {
            get {
                return ResourceManager.GetString("func_adjective_purged", resourceCulture);
            }
        }
        
        public static string func_adjective_started {
            get {
                return ResourceManager.GetString("func_adjective_started", resourceCulture);
            }
        }
        
        public static string func_adjective_stopped {
            get {
                return ResourceManager.GetString("func_adjective_stopped", resourceCulture);
            }
        }
        
        public static string func_adjective_unsupported {
            get {
                return ResourceManager.GetString("func_adjective_unsupported", resourceCulture);
            }
        }
        
        public static string func_adjective_walker {
            get {
                return ResourceManager.GetString("func_adjective_walker", resourceCulture);
            }
        }
        
        public static string func_msg_block_size_limitations {
            get {
                return ResourceManager.GetString("func_msg_block_size_limitations", resourceCulture);
            }
        }
        
        public static string func_msg_could_not_set_running_task {
            get {
                return ResourceManager.GetString("func_msg_could_not_set_running_task", resourceCulture);
            }
        }
        
        public static string func_msg_expiry_date {
            get {
                return ResourceManager.GetString("func_msg_expiry_date", resourceCulture);
            }
        }
        
        public static string func_msg_key_size_limitations {
            get {
                return ResourceManager.GetString("func_msg_key_size_limitations", resourceCulture);
            }
        }
        
        public static string func_msg_licence_bad_pass {
            get {
                return ResourceManager.GetString("func_msg_licence_bad_pass", resourceCulture);
            }
        }
        
        public static string func_msg_licence_busy {
            get {
                return ResourceManager.GetString("func_msg_licence_busy", resourceCulture);
            }
        }
        
        public static string func_msg_licence_command_accepted {
            get {
                return ResourceManager.GetString("func_msg_licence_command_accepted", resourceCulture);
            }
        }
        
        public static string func_msg_licence_details_accepted {
            get {
                return ResourceManager.GetString("func_msg_licence_details_accepted", resourceCulture);
            }
        }
        
        public static string func_msg_licence_exception {
            get {
                return ResourceManager.GetString("func_msg_licence_exception", resourceCulture);
            }
        }
        
        public static string func_msg_licence_exception_read {
            get {
                return ResourceManager.GetString("func_msg_licence_exception_read", resourceCulture);
            }
        }
        
        public static string func_msg_licence_too_slow {
            get {
                return ResourceManager.GetString("func_msg_licence_too_slow", resourceCulture);
            }
        }
        
        public static string func_msg_load_error_1p {
            get {
                return ResourceManager.GetString("func_msg_load_error_1p", resourceCulture);
            }
        }
        
        public static string func_msg_next_licence_check {
            get {
                return ResourceManager.GetString("func_msg_next_licence_check", resourceCulture);
            }
        }
        
        public static string func_msg_pc_finger_prints {
            get {
                return ResourceManager.GetString("func_msg_pc_finger_prints", resourceCulture);
            }
        }
        
        public static string func_msg_save_error_1p {
            get {
                return ResourceManager.GetString("func_msg_save_error_1p", resourceCulture);
            }
        }
        
        public static string func_msg_select_product {
            get {
                return ResourceManager.GetString("func_msg_select_product", resourceCulture);
            }
        }
        
        public static string func_noun_address {
            get {
                return ResourceManager.GetString("func_noun_address", resourceCulture);
            }
        }
        
        public static string func_noun_applied_variables {
            get {
                return ResourceManager.GetString("func_noun_applied_variables", resourceCulture);
            }
        }
        
        public static string func_noun_archive {
            get {
                return ResourceManager.GetString("func_noun_archive", resourceCulture);
            }
        }
        
        public static string func_noun_archivist {
            get {
                return ResourceManager.GetString("func_noun_archivist", resourceCulture);
            }
        }
        
        public static string func_noun_bad {
            get {
                return ResourceManager.GetString("func_noun_bad", resourceCulture);
            }
        }
        
        public static string func_noun_bad_files {
            get {
                return ResourceManager.GetString("func_noun_bad_files", resourceCulture);
            }
        }
        
        public static string func_noun_batch {
            get {
                return ResourceManager.GetString("func_noun_batch", resourceCulture);
            }
        }
        
        public static string func_noun_batch_escrow {
            get {
                return ResourceManager.GetString("func_noun_batch_escrow", resourceCulture);
            }
        }
        
        public static string func_noun_batch_files {
            get {
                return ResourceManager.GetString("func_noun_batch_files", resourceCulture);
            }
        }
        
        public static string func_noun_best_guess {
            get {
                return ResourceManager.GetString("func_noun_best_guess", resourceCulture);
            }
        }
        
        public static string func_noun_blank_task {
            get {
                return ResourceManager.GetString("func_noun_blank_task", resourceCulture);
            }
        }
        
        public static string func_noun_block_size {
            get {
                return ResourceManager.GetString("func_noun_block_size", resourceCulture);
            }
        }
        
        public static string func_noun_bytes {
            get {
                return ResourceManager.GetString("func_noun_bytes", resourceCulture);
            }
        }
        
        public static string func_noun_character {
            get {
                return ResourceManager.GetString("func_noun_character", resourceCulture);
            }
        }
        
        public static string func_noun_code {
            get {
                return ResourceManager.GetString("func_noun_code", resourceCulture);
            }
        }
        
        public static string func_noun_config {
            get {
                return ResourceManager.GetString("func_noun_config", resourceCulture);
            }
        }
        
        public static string func_noun_count {
            get {
                return ResourceManager.GetString("func_noun_count", resourceCulture);
            }
        }
        
        public static string func_noun_created {
            get {
                return ResourceManager.GetString("func_noun_created", resourceCulture);
            }
        }
        
        public static string func_noun_current {
            get {
                return ResourceManager.GetString("func_noun_current", resourceCulture);
            }
        }
        
        public static string func_noun_data {
            get {
                return ResourceManager.GetString("func_noun_data", resourceCulture);
            }
        }
        
        public static string func_noun_date {
            get {
                return ResourceManager.GetString("func_noun_date", resourceCulture);
            }
        }
        
        public static string func_noun_datetime_stamp {
            get {
                return ResourceManager.GetString("func_noun_datetime_stamp", resourceCulture);
            }
        }
        
        public static string func_noun_day {
            get {
                return ResourceManager.GetString("func_noun_day", resourceCulture);
            }
        }
        
        public static string func_noun_days {
            get {
                return ResourceManager.GetString("func_noun_days", resourceCulture);
            }
        }
        
        public static string func_noun_default {
            get {
                return ResourceManager.GetString("func_noun_default", resourceCulture);
            }
        }
        
        public static string func_noun_delayed {
            get {
                return ResourceManager.GetString("func_noun_delayed", resourceCulture);
            }
        }
        
        public static string func_noun_description {
            get {
                return ResourceManager.GetString("func_noun_description", resourceCulture);
            }
        }
        
        public static string func_noun_dictionary {
            get {
                return ResourceManager.GetString("func_noun_dictionary", resourceCulture);
            }
        }
        
        public static string func_noun_elapsed {
            get {
                return ResourceManager.GetString("func_noun_elapsed", resourceCulture);
            }
        }
        
        public static string func_noun_email {
            get {
                return ResourceManager.GetString("func_noun_email", resourceCulture);
            }
        }
        
        public static string func_noun_ended {
            get {
                return ResourceManager.GetString("func_noun_ended", resourceCulture);
            }
        }
        
        public static string func_noun_enum {
            get {
                return ResourceManager.GetString("func_noun_enum", resourceCulture);
            }
        }
        
        public static string func_noun_error {
            get {
                return ResourceManager.GetString("func_noun_error", resourceCulture);
            }
        }
        
        public static string func_noun_errors {
            get {
                return ResourceManager.GetString("func_noun_errors", resourceCulture);
            }
        }
        
        public static string func_noun_example {
            get {
                return ResourceManager.GetString("func_noun_example", resourceCulture);
            }
        }
        
        public static string func_noun_exception {
            get {
                return ResourceManager.GetString("func_noun_exception", resourceCulture);
            }
        }
        
        public static string func_noun_expiry {
            get {
                return ResourceManager.GetString("func_noun_expiry", resourceCulture);
            }
        }
        
        public static string func_noun_false {
            get {
                return ResourceManager.GetString("func_noun_false", resourceCulture);
            }
        }
        
        public static string func_noun_file {
            get {
                return ResourceManager.GetString("func_noun_file", resourceCulture);
            }
        }
        
        public static string func_noun_file_limit {
            get {
                return ResourceManager.GetString("func_noun_file_limit", resourceCulture);
            }
        }
        
        public static string func_noun_file_match {
            get {
                return ResourceManager.GetString("func_noun_file_match", resourceCulture);
            }
        }
        
        public static string func_noun_file_matches {
            get {
                return ResourceManager.GetString("func_noun_file_matches", resourceCulture);
            }
        }
        
        public static string func_noun_files {
            get {
                return ResourceManager.GetString("func_noun_files", resourceCulture);
            }
        }
        
        public static string func_noun_group_logic {
            get {
                return ResourceManager.GetString("func_noun_group_logic", resourceCulture);
            }
        }
        
        public static string func_noun_handler {
            get {
                return ResourceManager.GetString("func_noun_handler", resourceCulture);
            }
        }
        
        public static string func_noun_hours {
            get {
                return ResourceManager.GetString("func_noun_hours", resourceCulture);
            }
        }
        
        public static string func_noun_id {
            get {
                return ResourceManager.GetString("func_noun_id", resourceCulture);
            }
        }
        
        public static string func_noun_in {
            get {
                return ResourceManager.GetString("func_noun_in", resourceCulture);
            }
        }
        
        public static string func_noun_inner_error {
            get {
                return ResourceManager.GetString("func_noun_inner_error", resourceCulture);
            }
        }
        
        public static string func_noun_input {
            get {
                return ResourceManager.GetString("func_noun_input", resourceCulture);
            }
        }
        
        public static string func_noun_inputs {
            get {
                return ResourceManager.GetString("func_noun_inputs", resourceCulture);
            }
        }
        
        public static string func_noun_key_size {
            get {
                return ResourceManager.GetString("func_noun_key_size", resourceCulture);
            }
        }
        
        public static string func_noun_language {
            get {
                return ResourceManager.GetString("func_noun_language", resourceCulture);
            }
        }
        
        public static string func_noun_languages {
            get {
                return ResourceManager.GetString("func_noun_languages", resourceCulture);
            }
        }
        
        public static string func_noun_level {
            get {
                return ResourceManager.GetString("func_noun_level", resourceCulture);
            }
        }
        
        public static string func_noun_lic {
            get {
                return ResourceManager.GetString("func_noun_lic", resourceCulture);
            }
        }
        
        public static string func_noun_licence {
            get {
                return ResourceManager.GetString("func_noun_licence", resourceCulture);
            }
        }
        
        public static string func_noun_lines {
            get {
                return ResourceManager.GetString("func_noun_lines", resourceCulture);
            }
        }
        
        public static string func_noun_log {
            get {
                return ResourceManager.GetString("func_noun_log", resourceCulture);
            }
        }
        
        public static string func_noun_log_importance {
            get {
                return ResourceManager.GetString("func_noun_log_importance", resourceCulture);
            }
        }
        
        public static string func_noun_logic {
            get {
                return ResourceManager.GetString("func_noun_logic", resourceCulture);
            }
        }
        
        public static string func_noun_logs {
            get {
                return ResourceManager.GetString("func_noun_logs", resourceCulture);
            }
        }
        
        public static string func_noun_logvar {
            get {
                return ResourceManager.GetString("func_noun_logvar", resourceCulture);
            }
        }
        
        public static string func_noun_match {
            get {
                return ResourceManager.GetString("func_noun_match", resourceCulture);
            }
        }
        
        public static string func_noun_match_comparrison {
            get {
                return ResourceManager.GetString("func_noun_match_comparrison", resourceCulture);
            }
        }
        
        public static string func_noun_match_rule {
            get {
                return ResourceManager.GetString("func_noun_match_rule", resourceCulture);
            }
        }
        
        public static string func_noun_match_text {
            get {
                return ResourceManager.GetString("func_noun_match_text", resourceCulture);
            }
        }
        
        public static string func_noun_matches {
            get {
                return ResourceManager.GetString("func_noun_matches", resourceCulture);
            }
        }
        
        public static string func_noun_matching {
            get {
                return ResourceManager.GetString("func_noun_matching", resourceCulture);
            }
        }
        
        public static string func_noun_memory {
            get {
                return ResourceManager.GetString("func_noun_memory", resourceCulture);
            }
        }
        
        public static string func_noun_message {
            get {
                return ResourceManager.GetString("func_noun_message", resourceCulture);
            }
        }
        
        public static string func_noun_minutes {
            get {
                return ResourceManager.GetString("func_noun_minutes", resourceCulture);
            }
        }
        
        public static string func_noun_name {
            get {
                return ResourceManager.GetString("func_noun_name", resourceCulture);
            }
        }
        
        public static string func_noun_never {
            get {
                return ResourceManager.GetString("func_noun_never", resourceCulture);
            }
        }
        
        public static string func_noun_number {
            get {
                return ResourceManager.GetString("func_noun_number", resourceCulture);
            }
        }
        
        public static string func_noun_ok_files {
            get {
                return ResourceManager.GetString("func_noun_ok_files", resourceCulture);
            }
        }
        
        public static string func_noun_order {
            get {
                return ResourceManager.GetString("func_noun_order", resourceCulture);
            }
        }
        
        public static string func_noun_original {
            get {
                return ResourceManager.GetString("func_noun_original", resourceCulture);
            }
        }
        
        public static string func_noun_output {
            get {
                return ResourceManager.GetString("func_noun_output", resourceCulture);
            }
        }
        
        public static string func_noun_output_batch_escrow {
            get {
                return ResourceManager.GetString("func_noun_output_batch_escrow", resourceCulture);
            }
        }
        
        public static string func_noun_outputs {
            get {
                return ResourceManager.GetString("func_noun_outputs", resourceCulture);
            }
        }
        
        public static string func_noun_overwrite {
            get {
                return ResourceManager.GetString("func_noun_overwrite", resourceCulture);
            }
        }
        
        public static string func_noun_pages {
            get {
                return ResourceManager.GetString("func_noun_pages", resourceCulture);
            }
        }
        
        public static string func_noun_part {
            get {
                return ResourceManager.GetString("func_noun_part", resourceCulture);
            }
        }
        
        public static string func_noun_pass {
            get {
                return ResourceManager.GetString("func_noun_pass", resourceCulture);
            }
        }
        
        public static string func_noun_path {
            get {
                return ResourceManager.GetString("func_noun_path", resourceCulture);
            }
        }
        
        public static string func_noun_polling {
            get {
                return ResourceManager.GetString("func_noun_polling", resourceCulture);
            }
        }
        
        public static string func_noun_port {
            get {
                return ResourceManager.GetString("func_noun_port", resourceCulture);
            }
        }
        
        public static string func_noun_printer {
            get {
                return ResourceManager.GetString("func_noun_printer", resourceCulture);
            }
        }
        
        public static string func_noun_printers {
            get {
                return ResourceManager.GetString("func_noun_printers", resourceCulture);
            }
        }
        
        public static string func_noun_proc_folder {
            get {
                return ResourceManager.GetString("func_noun_proc_folder", resourceCulture);
            }
        }
        
        public static string func_noun_process {
            get {
                return ResourceManager.GetString("func_noun_process", resourceCulture);
            }
        }
        
        public static string func_noun_process_batch_escrow {
            get {
                return ResourceManager.GetString("func_noun_process_batch_escrow", resourceCulture);
            }
        }
        
        public static string func_noun_processes {
            get {
                return ResourceManager.GetString("func_noun_processes", resourceCulture);
            }
        }
        
        public static string func_noun_product {
            get {
                return ResourceManager.GetString("func_noun_product", resourceCulture);
            }
        }
        
        public static string func_noun_proxy {
            get {
                return ResourceManager.GetString("func_noun_proxy", resourceCulture);
            }
        }
        
        public static string func_noun_recursive {
            get {
                return ResourceManager.GetString("func_noun_recursive", resourceCulture);
            }
        }
        
        public static string func_noun_replacement {
            get {
                return ResourceManager.GetString("func_noun_replacement", resourceCulture);
            }
        }
        
        public static string func_noun_report {
            get {
                return ResourceManager.GetString("func_noun_report", resourceCulture);
            }
        }
        
        public static string func_noun_reserved {
            get {
                return ResourceManager.GetString("func_noun_reserved", resourceCulture);
            }
        }
        
        public static string func_noun_result {
            get {
                return ResourceManager.GetString("func_noun_result", resourceCulture);
            }
        }
        
        public static string func_noun_right {
            get {
                return ResourceManager.GetString("func_noun_right", resourceCulture);
            }
        }
        
        public static string func_noun_rights {
            get {
                return ResourceManager.GetString("func_noun_rights", resourceCulture);
            }
        }
        
        public static string func_noun_root {
            get {
                return ResourceManager.GetString("func_noun_root", resourceCulture);
            }
        }
        
        public static string func_noun_running_state {
            get {
                return ResourceManager.GetString("func_noun_running_state", resourceCulture);
            }
        }
        
        public static string func_noun_seconds {
            get {
                return ResourceManager.GetString("func_noun_seconds", resourceCulture);
            }
        }
        
        public static string func_noun_service {
            get {
                return ResourceManager.GetString("func_noun_service", resourceCulture);
            }
        }
        
        public static string func_noun_settings {
            get {
                return ResourceManager.GetString("func_noun_settings", resourceCulture);
            }
        }
        
        public static string func_noun_size {
            get {
                return ResourceManager.GetString("func_noun_size", resourceCulture);
            }
        }
        
        public static string func_noun_source {
            get {
                return ResourceManager.GetString("func_noun_source", resourceCulture);
            }
        }
        
        public static string func_noun_sources {
            get {
                return ResourceManager.GetString("func_noun_sources", resourceCulture);
            }
        }
        
        public static string func_noun_srv {
            get {
                return ResourceManager.GetString("func_noun_srv", resourceCulture);
            }
        }
        
        public static string func_noun_stack {
            get {
                return ResourceManager.GetString("func_noun_stack", resourceCulture);
            }
        }
        
        public static string func_noun_started {
            get {
                return ResourceManager.GetString("func_noun_started", resourceCulture);
            }
        }
        
        public static string func_noun_state {
            get {
                return ResourceManager.GetString("func_noun_state", resourceCulture);
            }
        }
        
        public static string func_noun_task {
            get {
                return ResourceManager.GetString("func_noun_task", resourceCulture);
            }
        }
        
        public static string func_noun_task_name {
            get {
                return ResourceManager.GetString("func_noun_task_name", resourceCulture);
            }
        }
        
        public static string func_noun_tasks {
            get {
                return ResourceManager.GetString("func_noun_tasks", resourceCulture);
            }
        }
        
        public static string func_noun_temp {
            get {
                return ResourceManager.GetString("func_noun_temp", resourceCulture);
            }
        }
        
        public static string func_noun_total {
            get {
                return ResourceManager.GetString("func_noun_total", resourceCulture);
            }
        }
        
        public static string func_noun_trace {
            get {
                return ResourceManager.GetString("func_noun_trace", resourceCulture);
            }
        }
        
        public static string func_noun_trigger {
            get {
                return ResourceManager.GetString("func_noun_trigger", resourceCulture);
            }
        }
        
        public static string func_noun_triggers {
            get {
                return ResourceManager.GetString("func_noun_triggers", resourceCulture);
            }
        }
        
        public static string func_noun_true {
            get {
                return ResourceManager.GetString("func_noun_true", resourceCulture);
            }
        }
        
        public static string func_noun_type {
            get {
                return ResourceManager.GetString("func_noun_type", resourceCulture);
            }
        }
        
        public static string func_noun_update_time {
            get {
                return ResourceManager.GetString("func_noun_update_time", resourceCulture);
            }
        }
        
        public static string func_noun_user {
            get {
                return ResourceManager.GetString("func_noun_user", resourceCulture);
            }
        }
        
        public static string func_noun_value {
            get {
                return ResourceManager.GetString("func_noun_value", resourceCulture);
            }
        }
        
        public static string func_noun_variable {
            get {
                return ResourceManager.GetString("func_noun_variable", resourceCulture);
            }
        }
        
        public static string func_noun_variable_matches {
            get {
                return ResourceManager.GetString("func_noun_variable_matches", resourceCulture);
            }
        }
        
        public static string func_noun_variables {
            get {
                return ResourceManager.GetString("func_noun_variables", resourceCulture);
            }
        }
        
        public static string func_var_archive_type {
            get {
                return ResourceManager.GetString("func_var_archive_type", resourceCulture);
            }
        }
        
        public static string func_var_bad_failure_reason {
            get {
                return ResourceManager.GetString("func_var_bad_failure_reason", resourceCulture);
            }
        }
        
        public static string func_var_bad_failure_reason_dev {
            get {
                return ResourceManager.GetString("func_var_bad_failure_reason_dev", resourceCulture);
            }
        }
        
        public static string func_var_bad_file_formatted {
            get {
                return ResourceManager.GetString("func_var_bad_file_formatted", resourceCulture);
            }
        }
        
        public static string func_var_batch_end_date {
            get {
                return ResourceManager.GetString("func_var_batch_end_date", resourceCulture);
            }
        }
        
        public static string func_var_batch_end_time {
            get {
                return ResourceManager.GetString("func_var_batch_end_time", resourceCulture);
            }
        }
        
        public static string func_var_batch_file_formatted {
            get {
                return ResourceManager.GetString("func_var_batch_file_formatted", resourceCulture);
            }
        }
        
        public static string func_var_batch_order_ascending {
            get {
                return ResourceManager.GetString("func_var_batch_order_ascending", resourceCulture);
            }
        }
        
        public static string func_var_batch_order_by_variable {
            get {
                return ResourceManager.GetString("func_var_batch_order_by_variable", resourceCulture);
            }
        }
        
        public static string func_var_batch_order_expected {
            get {
                return ResourceManager.GetString("func_var_batch_order_expected", resourceCulture);
            }
        }
        
        public static string func_var_batch_order_total_file_count {
            get {
                return ResourceManager.GetString("func_var_batch_order_total_file_count", resourceCulture);
            }
        }
        
        public static string func_var_batch_sheet_first_sheet_only {
            get {
                return ResourceManager.GetString("func_var_batch_sheet_first_sheet_only", resourceCulture);
            }
        }
        
        public static string func_var_batch_split_size_bytes {
            get {
                return ResourceManager.GetString("func_var_batch_split_size_bytes", resourceCulture);
            }
        }
        
        public static string func_var_batch_time_to_complete {
            get {
                return ResourceManager.GetString("func_var_batch_time_to_complete", resourceCulture);
            }
        }
        
        public static string func_var_bool_accept_bad_file_on_file_failure {
            get {
                return ResourceManager.GetString("func_var_bool_accept_bad_file_on_file_failure", resourceCulture);
            }
        }
        
        public static string func_var_bool_aspose_word_fix {
            get {
                return ResourceManager.GetString("func_var_bool_aspose_word_fix", resourceCulture);
            }
        }
        
        public static string func_var_bool_bad_file {
            get {
                return ResourceManager.GetString("func_var_bool_bad_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_bad_file_corresponding {
            get {
                return ResourceManager.GetString("func_var_bool_bad_file_corresponding", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_file {
            get {
                return ResourceManager.GetString("func_var_bool_batch_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_file_for_entire_sub_folder {
            get {
                return ResourceManager.GetString("func_var_bool_batch_file_for_entire_sub_folder", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_file_per_folder {
            get {
                return ResourceManager.GetString("func_var_bool_batch_file_per_folder", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_sheet_print_file_lengths {
            get {
                return ResourceManager.GetString("func_var_bool_batch_sheet_print_file_lengths", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_sheet_print_file_list {
            get {
                return ResourceManager.GetString("func_var_bool_batch_sheet_print_file_list", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_sheet_print_file_sizes {
            get {
                return ResourceManager.GetString("func_var_bool_batch_sheet_print_file_sizes", resourceCulture);
            }
        }
        
        public static string func_var_bool_batch_sheet_print_start_end_duration_time {
            get {
                return ResourceManager.GetString("func_var_bool_batch_sheet_print_start_end_duration_time", resourceCulture);
            }
        }
        
        public static string func_var_bool_clean_cache_daily {
            get {
                return ResourceManager.GetString("func_var_bool_clean_cache_daily", resourceCulture);
            }
        }
        
        public static string func_var_bool_clean_log_daily {
            get {
                return ResourceManager.GetString("func_var_bool_clean_log_daily", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_body_html {
            get {
                return ResourceManager.GetString("func_var_bool_email_body_html", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_one_email_per_file {
            get {
                return ResourceManager.GetString("func_var_bool_email_one_email_per_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_attachment {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_attachment", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_bcc_list {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_bcc_list", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_body {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_body", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_body_var {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_body_var", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_cc_list {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_cc_list", resourceCulture);
            }
        }
        
        public static string func_var_bool_email_use_file_as_to_list {
            get {
                return ResourceManager.GetString("func_var_bool_email_use_file_as_to_list", resourceCulture);
            }
        }
        
        public static string func_var_bool_file_failed_processed {
            get {
                return ResourceManager.GetString("func_var_bool_file_failed_processed", resourceCulture);
            }
        }
        
        public static string func_var_bool_file_logging {
            get {
                return ResourceManager.GetString("func_var_bool_file_logging", resourceCulture);
            }
        }
        
        public static string func_var_bool_include_batch_file {
            get {
                return ResourceManager.GetString("func_var_bool_include_batch_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_job_bad_job_action {
            get {
                return ResourceManager.GetString("func_var_bool_job_bad_job_action", resourceCulture);
            }
        }
        
        public static string func_var_bool_job_number_files {
            get {
                return ResourceManager.GetString("func_var_bool_job_number_files", resourceCulture);
            }
        }
        
        public static string func_var_bool_limit_batch_to_one_sheet {
            get {
                return ResourceManager.GetString("func_var_bool_limit_batch_to_one_sheet", resourceCulture);
            }
        }
        
        public static string func_var_bool_move_unmatched_to_unsupported {
            get {
                return ResourceManager.GetString("func_var_bool_move_unmatched_to_unsupported", resourceCulture);
            }
        }
        
        public static string func_var_bool_original_document_name_in_spooler {
            get {
                return ResourceManager.GetString("func_var_bool_original_document_name_in_spooler", resourceCulture);
            }
        }
        
        public static string func_var_bool_overwrite {
            get {
                return ResourceManager.GetString("func_var_bool_overwrite", resourceCulture);
            }
        }
        
        public static string func_var_bool_overwrite_applicable_variables {
            get {
                return ResourceManager.GetString("func_var_bool_overwrite_applicable_variables", resourceCulture);
            }
        }
        
        public static string func_var_bool_overwrite_unsupported {
            get {
                return ResourceManager.GetString("func_var_bool_overwrite_unsupported", resourceCulture);
            }
        }
        
        public static string func_var_bool_print_portrait {
            get {
                return ResourceManager.GetString("func_var_bool_print_portrait", resourceCulture);
            }
        }
        
        public static string func_var_bool_print_separate_tiff_layers {
            get {
                return ResourceManager.GetString("func_var_bool_print_separate_tiff_layers", resourceCulture);
            }
        }
        
        public static string func_var_bool_print_text_ansi {
            get {
                return ResourceManager.GetString("func_var_bool_print_text_ansi", resourceCulture);
            }
        }
        
        public static string func_var_bool_print_to_file {
            get {
                return ResourceManager.GetString("func_var_bool_print_to_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_process_job_files {
            get {
                return ResourceManager.GetString("func_var_bool_process_job_files", resourceCulture);
            }
        }
        
        public static string func_var_bool_recursive {
            get {
                return ResourceManager.GetString("func_var_bool_recursive", resourceCulture);
            }
        }
        
        public static string func_var_bool_smtp_ssl {
            get {
                return ResourceManager.GetString("func_var_bool_smtp_ssl", resourceCulture);
            }
        }
        
        public static string func_var_bool_treat_folders_as_batches {
            get {
                return ResourceManager.GetString("func_var_bool_treat_folders_as_batches", resourceCulture);
            }
        }
        
        public static string func_var_bool_unpack_pst {
            get {
                return ResourceManager.GetString("func_var_bool_unpack_pst", resourceCulture);
            }
        }
        
        public static string func_var_bool_unpack_zip {
            get {
                return ResourceManager.GetString("func_var_bool_unpack_zip", resourceCulture);
            }
        }
        
        public static string func_var_bool_use_bad_files {
            get {
                return ResourceManager.GetString("func_var_bool_use_bad_files", resourceCulture);
            }
        }
        
        public static string func_var_bool_variable_file {
            get {
                return ResourceManager.GetString("func_var_bool_variable_file", resourceCulture);
            }
        }
        
        public static string func_var_bool_wipe_empty_sub_dirs {
            get {
                return ResourceManager.GetString("func_var_bool_wipe_empty_sub_dirs", resourceCulture);
            }
        }
        
        public static string func_var_bool_zip_encrypt {
            get {
                return ResourceManager.GetString("func_var_bool_zip_encrypt", resourceCulture);
            }
        }
        
        public static string func_var_bool_zip_self_extract {
            get {
                return ResourceManager.GetString("func_var_bool_zip_self_extract", resourceCulture);
            }
        }
        
        public static string func_var_bool_zip_self_extract_console {
            get {
                return ResourceManager.GetString("func_var_bool_zip_self_extract_console", resourceCulture);
            }
        }
        
        public static string func_var_check_file_stability {
            get {
                return ResourceManager.GetString("func_var_check_file_stability", resourceCulture);
            }
        }
        
        public static string func_var_check_folder_stability {
            get {
                return ResourceManager.GetString("func_var_check_folder_stability", resourceCulture);
            }
        }
        
        public static string func_var_countdown {
            get {
                return ResourceManager.GetString("func_var_countdown", resourceCulture);
            }
        }
        
        public static string func_var_date {
            get {
                return ResourceManager.GetString("func_var_date", resourceCulture);
            }
        }
        
        public static string func_var_date_day {
            get {
                return ResourceManager.GetString("func_var_date_day", resourceCulture);
            }
        }
        
        public static string func_var_date_last_triggered {
            get {
                return ResourceManager.GetString("func_var_date_last_triggered", resourceCulture);
            }
        }
        
        public static string func_var_date_month {
            get {
                return ResourceManager.GetString("func_var_date_month", resourceCulture);
            }
        }
        
        public static string func_var_date_year {
            get {
                return ResourceManager.GetString("func_var_date_year", resourceCulture);
            }
        }
        
        public static string func_var_day_of_month {
            get {
                return ResourceManager.GetString("func_var_day_of_month", resourceCulture);
            }
        }
        
        public static string func_var_day_of_week {
            get {
                return ResourceManager.GetString("func_var_day_of_week", resourceCulture);
            }
        }
        
        public static string func_var_duplex_print_duplex {
            get {
                return ResourceManager.GetString("func_var_duplex_print_duplex", resourceCulture);
            }
        }
        
        public static string func_var_email_batch_count {
            get {
                return ResourceManager.GetString("func_var_email_batch_count", resourceCulture);
            }
        }
        
        public static string func_var_email_batch_size_bytes {
            get {
                return ResourceManager.GetString("func_var_email_batch_size_bytes", resourceCulture);
            }
        }
        
        public static string func_var_email_per_file {
            get {
                return ResourceManager.GetString("func_var_email_per_file", resourceCulture);
            }
        }
        
        public static string func_var_end_batch {
            get {
                return ResourceManager.GetString("func_var_end_batch", resourceCulture);
            }
        }
        
        public static string func_var_enum_orientation {
            get {
                return ResourceManager.GetString("func_var_enum_orientation", resourceCulture);
            }
        }
        
        public static string func_var_enum_scale {
            get {
                return ResourceManager.GetString("func_var_enum_scale", resourceCulture);
            }
        }
        
        public static string func_var_example {
            get {
                return ResourceManager.GetString("func_var_example", resourceCulture);
            }
        }
        
        public static string func_var_file_also_delete_path {
            get {
                return ResourceManager.GetString("func_var_file_also_delete_path", resourceCulture);
            }
        }
        
        public static string func_var_file_creation_date {
            get {
                return ResourceManager.GetString("func_var_file_creation_date", resourceCulture);
            }
        }
        
        public static string func_var_file_creation_time {
            get {
                return ResourceManager.GetString("func_var_file_creation_time", resourceCulture);
            }
        }
        
        public static string func_var_file_extension {
            get {
                return ResourceManager.GetString("func_var_file_extension", resourceCulture);
            }
        }
        
        public static string func_var_file_extension_original {
            get {
                return ResourceManager.GetString("func_var_file_extension_original", resourceCulture);
            }
        }
        
        public static string func_var_file_failed {
            get {
                return ResourceManager.GetString("func_var_file_failed", resourceCulture);
            }
        }
        
        public static string func_var_file_file_size_bytes {
            get {
                return ResourceManager.GetString("func_var_file_file_size_bytes", resourceCulture);
            }
        }
        
        public static string func_var_file_folder_output_path {
            get {
                return ResourceManager.GetString("func_var_file_folder_output_path", resourceCulture);
            }
        }
        
        public static string func_var_file_is_archive {
            get {
                return ResourceManager.GetString("func_var_file_is_archive", resourceCulture);
            }
        }
        
        public static string func_var_file_last_read_date {
            get {
                return ResourceManager.GetString("func_var_file_last_read_date", resourceCulture);
            }
        }
        
        public static string func_var_file_last_read_time {
            get {
                return ResourceManager.GetString("func_var_file_last_read_time", resourceCulture);
            }
        }
        
        public static string func_var_file_last_write_date {
            get {
                return ResourceManager.GetString("func_var_file_last_write_date", resourceCulture);
            }
        }
        
        public static string func_var_file_last_write_time {
            get {
                return ResourceManager.GetString("func_var_file_last_write_time", resourceCulture);
            }
        }
        
        public static string func_var_file_limit {
            get {
                return ResourceManager.GetString("func_var_file_limit", resourceCulture);
            }
        }
        
        public static string func_var_file_name {
            get {
                return ResourceManager.GetString("func_var_file_name", resourceCulture);
            }
        }
        
        public static string func_var_file_name_without_extension {
            get {
                return ResourceManager.GetString("func_var_file_name_without_extension", resourceCulture);
            }
        }
        
        public static string func_var_file_name_without_extension_original {
            get {
                return ResourceManager.GetString("func_var_file_name_without_extension_original", resourceCulture);
            }
        }
        
        public static string func_var_file_original_sub_folder_structure {
            get {
                return ResourceManager.GetString("func_var_file_original_sub_folder_structure", resourceCulture);
            }
        }
        
        public static string func_var_file_page_count {
            get {
                return ResourceManager.GetString("func_var_file_page_count", resourceCulture);
            }
        }
        
        public static string func_var_file_part_of_batch {
            get {
                return ResourceManager.GetString("func_var_file_part_of_batch", resourceCulture);
            }
        }
        
        public static string func_var_file_read_only {
            get {
                return ResourceManager.GetString("func_var_file_read_only", resourceCulture);
            }
        }
        
        public static string func_var_file_remove_from_batch {
            get {
                return ResourceManager.GetString("func_var_file_remove_from_batch", resourceCulture);
            }
        }
        
        public static string func_var_file_type {
            get {
                return ResourceManager.GetString("func_var_file_type", resourceCulture);
            }
        }
        
        public static string func_var_int_email_attachments_split_by_count {
            get {
                return ResourceManager.GetString("func_var_int_email_attachments_split_by_count", resourceCulture);
            }
        }
        
        public static string func_var_int_email_attachments_split_by_size {
            get {
                return ResourceManager.GetString("func_var_int_email_attachments_split_by_size", resourceCulture);
            }
        }
        
        public static string func_var_int_file_count {
            get {
                return ResourceManager.GetString("func_var_int_file_count", resourceCulture);
            }
        }
        
        public static string func_var_int_file_order_received {
            get {
                return ResourceManager.GetString("func_var_int_file_order_received", resourceCulture);
            }
        }
        
        public static string func_var_int_font_size {
            get {
                return ResourceManager.GetString("func_var_int_font_size", resourceCulture);
            }
        }
        
        public static string func_var_int_poll_delay_seconds {
            get {
                return ResourceManager.GetString("func_var_int_poll_delay_seconds", resourceCulture);
            }
        }
        
        public static string func_var_int_print_copies {
            get {
                return ResourceManager.GetString("func_var_int_print_copies", resourceCulture);
            }
        }
        
        public static string func_var_int_print_from {
            get {
                return ResourceManager.GetString("func_var_int_print_from", resourceCulture);
            }
        }
        
        public static string func_var_int_print_to {
            get {
                return ResourceManager.GetString("func_var_int_print_to", resourceCulture);
            }
        }
        
        public static string func_var_int_print_worksheet {
            get {
                return ResourceManager.GetString("func_var_int_print_worksheet", resourceCulture);
            }
        }
        
        public static string func_var_int_smtp_port {
            get {
                return ResourceManager.GetString("func_var_int_smtp_port", resourceCulture);
            }
        }
        
        public static string func_var_int_txt_margin_bottom_mm {
            get {
                return ResourceManager.GetString("func_var_int_txt_margin_bottom_mm", resourceCulture);
            }
        }
        
        public static string func_var_int_txt_margin_left_mm {
            get {
                return ResourceManager.GetString("func_var_int_txt_margin_left_mm", resourceCulture);
            }
        }
        
        public static string func_var_int_txt_margin_right_mm {
            get {
                return ResourceManager.GetString("func_var_int_txt_margin_right_mm", resourceCulture);
            }
        }
        
        public static string func_var_int_txt_margin_top_mm {
            get {
                return ResourceManager.GetString("func_var_int_txt_margin_top_mm", resourceCulture);
            }
        }
        
        public static string func_var_int_zip_max_file_count {
            get {
                return ResourceManager.GetString("func_var_int_zip_max_file_count", resourceCulture);
            }
        }
        
        public static string func_var_int_zip_max_file_size {
            get {
                return ResourceManager.GetString("func_var_int_zip_max_file_size", resourceCulture);
            }
        }
        
        public static string func_var_int_zip_max_part_byte_size {
            get {
                return ResourceManager.GetString("func_var_int_zip_max_part_byte_size", resourceCulture);
            }
        }
        
        public static string func_var_language_code {
            get {
                return ResourceManager.GetString("func_var_language_code", resourceCulture);
            }
        }
        
        public static string func_var_language_name {
            get {
                return ResourceManager.GetString("func_var_language_name", resourceCulture);
            }
        }
        
        public static string func_var_last_sub_directory {
            get {
                return ResourceManager.GetString("func_var_last_sub_directory", resourceCulture);
            }
        }
        
        public static string func_var_log_id {
            get {
                return ResourceManager.GetString("func_var_log_id", resourceCulture);
            }
        }
        
        public static string func_var_log_path {
            get {
                return ResourceManager.GetString("func_var_log_path", resourceCulture);
            }
        }
        
        public static string func_var_preserve_folder_structure {
            get {
                return ResourceManager.GetString("func_var_preserve_folder_structure", resourceCulture);
            }
        }
        
        public static string func_var_print_batch_id {
            get {
                return ResourceManager.GetString("func_var_print_batch_id", resourceCulture);
            }
        }
        
        public static string func_var_print_pdf_autoresize {
            get {
                return ResourceManager.GetString("func_var_print_pdf_autoresize", resourceCulture);
            }
        }
        
        public static string func_var_print_pdf_center_x {
            get {
                return ResourceManager.GetString("func_var_print_pdf_center_x", resourceCulture);
            }
        }
        
        public static string func_var_print_pdf_center_y {
            get {
                return ResourceManager.GetString("func_var_print_pdf_center_y", resourceCulture);
            }
        }
        
        public static string func_var_print_pdf_margin_set_zero {
            get {
                return ResourceManager.GetString("func_var_print_pdf_margin_set_zero", resourceCulture);
            }
        }
        
        public static string func_var_print_pdf_match_paper_size {
            get {
                return ResourceManager.GetString("func_var_print_pdf_match_paper_size", resourceCulture);
            }
        }
        
        public static string func_var_remove_file_mid_task {
            get {
                return ResourceManager.GetString("func_var_remove_file_mid_task", resourceCulture);
            }
        }
        
        public static string func_var_server_batch_path {
            get {
                return ResourceManager.GetString("func_var_server_batch_path", resourceCulture);
            }
        }
        
        public static string func_var_server_batch_path_deletion {
            get {
                return ResourceManager.GetString("func_var_server_batch_path_deletion", resourceCulture);
            }
        }
        
        public static string func_var_size_bytes {
            get {
                return ResourceManager.GetString("func_var_size_bytes", resourceCulture);
            }
        }
        
        public static string func_var_string_batch_id {
            get {
                return ResourceManager.GetString("func_var_string_batch_id", resourceCulture);
            }
        }
        
        public static string func_var_string_batch_name {
            get {
                return ResourceManager.GetString("func_var_string_batch_name", resourceCulture);
            }
        }
        
        public static string func_var_string_batch_sheet_header_text {
            get {
                return ResourceManager.GetString("func_var_string_batch_sheet_header_text", resourceCulture);
            }
        }
        
        public static string func_var_string_batch_sheet_source {
            get {
                return ResourceManager.GetString("func_var_string_batch_sheet_source", resourceCulture);
            }
        }
        
        public static string func_var_string_email_bcc {
            get {
                return ResourceManager.GetString("func_var_string_email_bcc", resourceCulture);
            }
        }
        
        public static string func_var_string_email_body_text {
            get {
                return ResourceManager.GetString("func_var_string_email_body_text", resourceCulture);
            }
        }
        
        public static string func_var_string_email_cc {
            get {
                return ResourceManager.GetString("func_var_string_email_cc", resourceCulture);
            }
        }
        
        public static string func_var_string_email_from {
            get {
                return ResourceManager.GetString("func_var_string_email_from", resourceCulture);
            }
        }
        
        public static string func_var_string_email_subject {
            get {
                return ResourceManager.GetString("func_var_string_email_subject", resourceCulture);
            }
        }
        
        public static string func_var_string_email_to {
            get {
                return ResourceManager.GetString("func_var_string_email_to", resourceCulture);
            }
        }
        
        public static string func_var_string_file_id {
            get {
                return ResourceManager.GetString("func_var_string_file_id", resourceCulture);
            }
        }
        
        public static string func_var_string_file_name {
            get {
                return ResourceManager.GetString("func_var_string_file_name", resourceCulture);
            }
        }
        
        public static string func_var_string_file_new_name {
            get {
                return ResourceManager.GetString("func_var_string_file_new_name", resourceCulture);
            }
        }
        
        public static string func_var_string_file_old_path {
            get {
                return ResourceManager.GetString("func_var_string_file_old_path", resourceCulture);
            }
        }
        
        public static string func_var_string_file_page_count {
            get {
                return ResourceManager.GetString("func_var_string_file_page_count", resourceCulture);
            }
        }
        
        public static string func_var_string_file_path {
            get {
                return ResourceManager.GetString("func_var_string_file_path", resourceCulture);
            }
        }
        
        public static string func_var_string_file_path_ignore {
            get {
                return ResourceManager.GetString("func_var_string_file_path_ignore", resourceCulture);
            }
        }
        
        public static string func_var_string_file_pending_path {
            get {
                return ResourceManager.GetString("func_var_string_file_pending_path", resourceCulture);
            }
        }
        
        public static string func_var_string_file_size {
            get {
                return ResourceManager.GetString("func_var_string_file_size", resourceCulture);
            }
        }
        
        public static string func_var_string_font_colour {
            get {
                return ResourceManager.GetString("func_var_string_font_colour", resourceCulture);
            }
        }
        
        public static string func_var_string_font_family {
            get {
                return ResourceManager.GetString("func_var_string_font_family", resourceCulture);
            }
        }
        
        public static string func_var_string_job_file_extension {
            get {
                return ResourceManager.GetString("func_var_string_job_file_extension", resourceCulture);
            }
        }
        
        public static string func_var_string_last_input {
            get {
                return ResourceManager.GetString("func_var_string_last_input", resourceCulture);
            }
        }
        
        public static string func_var_string_last_ipo {
            get {
                return ResourceManager.GetString("func_var_string_last_ipo", resourceCulture);
            }
        }
        
        public static string func_var_string_last_output {
            get {
                return ResourceManager.GetString("func_var_string_last_output", resourceCulture);
            }
        }
        
        public static string func_var_string_last_process {
            get {
                return ResourceManager.GetString("func_var_string_last_process", resourceCulture);
            }
        }
        
        public static string func_var_string_mime_type {
            get {
                return ResourceManager.GetString("func_var_string_mime_type", resourceCulture);
            }
        }
        
        public static string func_var_string_print_paper_size {
            get {
                return ResourceManager.GetString("func_var_string_print_paper_size", resourceCulture);
            }
        }
        
        public static string func_var_string_print_paper_source_first {
            get {
                return ResourceManager.GetString("func_var_string_print_paper_source_first", resourceCulture);
            }
        }
        
        public static string func_var_string_print_paper_source_last {
            get {
                return ResourceManager.GetString("func_var_string_print_paper_source_last", resourceCulture);
            }
        }
        
        public static string func_var_string_print_paper_source_main {
            get {
                return ResourceManager.GetString("func_var_string_print_paper_source_main", resourceCulture);
            }
        }
        
        public static string func_var_string_print_paper_source_middle {
            get {
                return ResourceManager.GetString("func_var_string_print_paper_source_middle", resourceCulture);
            }
        }
        
        public static string func_var_string_print_to_file_ext {
            get {
                return ResourceManager.GetString("func_var_string_print_to_file_ext", resourceCulture);
            }
        }
        
        public static string func_var_string_print_to_file_path {
            get {
                return ResourceManager.GetString("func_var_string_print_to_file_path", resourceCulture);
            }
        }
        
        public static string func_var_string_smtp_anon {
            get {
                return ResourceManager.GetString("func_var_string_smtp_anon", resourceCulture);
            }
        }
        
        public static string func_var_string_smtp_host {
            get {
                return ResourceManager.GetString("func_var_string_smtp_host", resourceCulture);
            }
        }
        
        public static string func_var_string_smtp_pass {
            get {
                return ResourceManager.GetString("func_var_string_smtp_pass", resourceCulture);
            }
        }
        
        public static string func_var_string_smtp_user {
            get {
                return ResourceManager.GetString("func_var_string_smtp_user", resourceCulture);
            }
        }
        
        public static string func_var_string_unsupported_folder {
            get {
                return ResourceManager.GetString("func_var_string_unsupported_folder", resourceCulture);
            }
        }
        
        public static string func_var_string_variable_name {
            get {
                return ResourceManager.GetString("func_var_string_variable_name", resourceCulture);
            }
        }
        
        public static string func_var_string_zip_password {
            get {
                return ResourceManager.GetString("func_var_string_zip_password", resourceCulture);
            }
        }
        
        public static string func_var_string_zip_self_extract_dir {
            get {
                return ResourceManager.GetString("func_var_string_zip_self_extract_dir", resourceCulture);
            }
        }
        
        public static string func_var_string_zip_self_extract_post_execute_command {
            get {
                return ResourceManager.GetString("func_var_string_zip_self_extract_post_execute_command", resourceCulture);
            }
        }
        
        public static string func_var_time {
            get {
                return ResourceManager.GetString("func_var_time", resourceCulture);
            }
        }
        
        public static string func_var_time_after_create {
            get {
                return ResourceManager.GetString("func_var_time_after_create", resourceCulture);
            }
        }
        
        public static string func_var_time_after_last_read {
            get {
                return ResourceManager.GetString("func_var_time_after_last_read", resourceCulture);
            }
        }
        
        public static string func_var_time_after_last_write {
            get {
                return ResourceManager.GetString("func_var_time_after_last_write", resourceCulture);
            }
        }
        
        public static string func_var_time_hours {
            get {
                return ResourceManager.GetString("func_var_time_hours", resourceCulture);
            }
        }
        
        public static string func_var_time_last_triggered {
            get {
                return ResourceManager.GetString("func_var_time_last_triggered", resourceCulture);
            }
        }
        
        public static string func_var_time_minutes {
            get {
                return ResourceManager.GetString("func_var_time_minutes", resourceCulture);
            }
        }
        
        public static string func_var_time_seconds {
            get {
                return ResourceManager.GetString("func_var_time_seconds", resourceCulture);
            }
        }
        
        public static string func_var_zip_add_to_existing_archive {
            get {
                return ResourceManager.GetString("func_var_zip_add_to_existing_archive", resourceCulture);
            }
        }
        
        public static string func_var_zip_base_name {
            get {
                return ResourceManager.GetString("func_var_zip_base_name", resourceCulture);
            }
        }
        
        public static string func_var_zip_compression_level {
            get {
                return ResourceManager.GetString("func_var_zip_compression_level", resourceCulture);
            }
        }
        
        public static string func_verb_added {
            get {
                return ResourceManager.GetString("func_verb_added", resourceCulture);
            }
        }
        
        public static string func_verb_cleaned {
            get {
                return ResourceManager.GetString("func_verb_cleaned", resourceCulture);
            }
        }
        
        public static string func_verb_cleaned_not {
            get {
                return ResourceManager.GetString("func_verb_cleaned_not", resourceCulture);
            }
        }
        
        public static string func_verb_deleted {
            get {
                return ResourceManager.GetString("func_verb_deleted", resourceCulture);
            }
        }
        
        public static string func_verb_deleted_not {
            get {
                return ResourceManager.GetString("func_verb_deleted_not", resourceCulture);
            }
        }
        
        public static string func_verb_deleter {
            get {
                return ResourceManager.GetString("func_verb_deleter", resourceCulture);
            }
        }
        
        public static string func_verb_load {
            get {
                return ResourceManager.GetString("func_verb_load", resourceCulture);
            }
        }
        
        public static string func_verb_paste {
            get {
                return ResourceManager.GetString("func_verb_paste", resourceCulture);
            }
        }
        
        public static string func_verb_quit {
            get {
                return ResourceManager.GetString("func_verb_quit", resourceCulture);
            }
        }
        
        public static string func_verb_renamed {
            get {
                return ResourceManager.GetString("func_verb_renamed", resourceCulture);
            }
        }
        
        public static string func_verb_running {
            get {
                return ResourceManager.GetString("func_verb_running", resourceCulture);
            }
        }
        
        public static string func_verb_save {
            get {
                return ResourceManager.GetString("func_verb_save", resourceCulture);
            }
        }
        
        public static string func_verb_saved {
            get {
                return ResourceManager.GetString("func_verb_saved", resourceCulture);
            }
        }
        
        public static string func_verb_sent {
            get {
                return ResourceManager.GetString("func_verb_sent", resourceCulture);
            }
        }
        
        public static string func_verb_sleep_in {
            get {
                return ResourceManager.GetString("func_verb_sleep_in", resourceCulture);
            }
        }
        
        public static string func_verb_started {
            get {
                return ResourceManager.GetString("func_verb_started", resourceCulture);
            }
        }
        
        public static string func_verb_stopped {
            get {
                return ResourceManager.GetString("func_verb_stopped", resourceCulture);
            }
        }
        
        public static string func_verb_triggered {
            get {
                return ResourceManager.GetString("func_verb_triggered", resourceCulture);
            }
        }
        
        public static string func_verb_truncated {
            get {
                return ResourceManager.GetString("func_verb_truncated", resourceCulture);
            }
        }
        
        public static string func_verb_updated {
            get {
                return ResourceManager.GetString("func_verb_updated", resourceCulture);
            }
        }
        
        public static string gen_framework_name {
            get {
                return ResourceManager.GetString("gen_framework_name", resourceCulture);
            }
        }
        
        public static string handler_log_all_stopped {
            get {
                return ResourceManager.GetString("handler_log_all_stopped", resourceCulture);
            }
        }
        
        public static string handler_log_no_ready_ipo {
            get {
                return ResourceManager.GetString("handler_log_no_ready_ipo", resourceCulture);
            }
        }
        
        public static string handler_log_ready_ipo_1p {
            get {
                return ResourceManager.GetString("handler_log_ready_ipo_1p", resourceCulture);
            }
        }
        
        public static string handler_log_ready_ipo_files_1p {
            get {
                return ResourceManager.GetString("handler_log_ready_ipo_files_1p", resourceCulture);
            }
        }
        
        public static string handler_log_restarting_busy_ipos {
            get {
                return ResourceManager.GetString("handler_log_restarting_busy_ipos", resourceCulture);
            }
        }
        
        public static string handler_log_starting {
            get {
                return ResourceManager.GetString("handler_log_starting", resourceCulture);
            }
        }
        
        public static string handler_log_stopping {
            get {
                return ResourceManager.GetString("handler_log_stopping", resourceCulture);
            }
        }
        
        public static string handler_log_stopping_and_waiting {
            get {
                return ResourceManager.GetString("handler_log_stopping_and_waiting", resourceCulture);
            }
        }
        
        public static string handler_log_stopping_and_waiting_base {
            get {
                return ResourceManager.GetString("handler_log_stopping_and_waiting_base", resourceCulture);
            }
        }
        
        public static string handler_log_working_loop {
            get {
                return ResourceManager.GetString("handler_log_working_loop", resourceCulture);
            }
        }
        
        public static string http_err_xhtml_not_supported {
            get {
                return ResourceManager.GetString("http_err_xhtml_not_supported", resourceCulture);
            }
        }
        
        public static string http_func_about {
            get {
                return ResourceManager.GetString("http_func_about", resourceCulture);
            }
        }
        
        public static string http_func_about_desc {
            get {
                return ResourceManager.GetString("http_func_about_desc", resourceCulture);
            }
        }
        
        public static string http_func_about_params {
            get {
                return ResourceManager.GetString("http_func_about_params", resourceCulture);
            }
        }
        
        public static string http_func_available_batches {
            get {
                return ResourceManager.GetString("http_func_available_batches", resourceCulture);
            }
        }
        
        public static string http_func_available_batches_desc {
            get {
                return ResourceManager.GetString("http_func_available_batches_desc", resourceCulture);
            }
        }
        
        public static string http_func_available_batches_params {
            get {
                return ResourceManager.GetString("http_func_available_batches_params", resourceCulture);
            }
        }
        
        public static string http_func_busy {
            get {
                return ResourceManager.GetString("http_func_busy", resourceCulture);
            }
        }
        
        public static string http_func_busy_desc {
            get {
                return ResourceManager.GetString("http_func_busy_desc", resourceCulture);
            }
        }
        
        public static string http_func_busy_params {
            get {
                return ResourceManager.GetString("http_func_busy_params", resourceCulture);
            }
        }
        
        public static string http_func_check_licence {
            get {
                return ResourceManager.GetString("http_func_check_licence", resourceCulture);
            }
        }
        
        public static string http_func_check_licence_desc {
            get {
                return ResourceManager.GetString("http_func_check_licence_desc", resourceCulture);
            }
        }
        
        public static string http_func_check_licence_params {
            get {
                return ResourceManager.GetString("http_func_check_licence_params", resourceCulture);
            }
        }
        
        public static string http_func_clear_IPO_errors {
            get {
                return ResourceManager.GetString("http_func_clear_IPO_errors", resourceCulture);
            }
        }
        
        public static string http_func_clear_IPO_errors_desc {
            get {
                return ResourceManager.GetString("http_func_clear_IPO_errors_desc", resourceCulture);
            }
        }
        
        public static string http_func_clear_IPO_errors_params {
            get {
                return ResourceManager.GetString("http_func_clear_IPO_errors_params", resourceCulture);
            }
        }
        
        public static string http_func_config_add {
            get {
                return ResourceManager.GetString("http_func_config_add", resourceCulture);
            }
        }
        
        public static string http_func_config_add_desc {
            get {
                return ResourceManager.GetString("http_func_config_add_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_add_params {
            get {
                return ResourceManager.GetString("http_func_config_add_params", resourceCulture);
            }
        }
        
        public static string http_func_config_clean {
            get {
                return ResourceManager.GetString("http_func_config_clean", resourceCulture);
            }
        }
        
        public static string http_func_config_clean_desc {
            get {
                return ResourceManager.GetString("http_func_config_clean_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_clean_params {
            get {
                return ResourceManager.GetString("http_func_config_clean_params", resourceCulture);
            }
        }
        
        public static string http_func_config_clearup {
            get {
                return ResourceManager.GetString("http_func_config_clearup", resourceCulture);
            }
        }
        
        public static string http_func_config_clearup_desc {
            get {
                return ResourceManager.GetString("http_func_config_clearup_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_clearup_params {
            get {
                return ResourceManager.GetString("http_func_config_clearup_params", resourceCulture);
            }
        }
        
        public static string http_func_config_delete {
            get {
                return ResourceManager.GetString("http_func_config_delete", resourceCulture);
            }
        }
        
        public static string http_func_config_delete_desc {
            get {
                return ResourceManager.GetString("http_func_config_delete_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_delete_params {
            get {
                return ResourceManager.GetString("http_func_config_delete_params", resourceCulture);
            }
        }
        
        public static string http_func_config_get {
            get {
                return ResourceManager.GetString("http_func_config_get", resourceCulture);
            }
        }
        
        public static string http_func_config_get_desc {
            get {
                return ResourceManager.GetString("http_func_config_get_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_get_params {
            get {
                return ResourceManager.GetString("http_func_config_get_params", resourceCulture);
            }
        }
        
        public static string http_func_config_set {
            get {
                return ResourceManager.GetString("http_func_config_set", resourceCulture);
            }
        }
        
        public static string http_func_config_set_desc {
            get {
                return ResourceManager.GetString("http_func_config_set_desc", resourceCulture);
            }
        }
        
        public static string http_func_config_set_params {
            get {
                return ResourceManager.GetString("http_func_config_set_params", resourceCulture);
            }
        }
        
        public static string http_func_delete_manual_batch {
            get {
                return ResourceManager.GetString("http_func_delete_manual_batch", resourceCulture);
            }
        }
        
        public static string http_func_delete_manual_batch_desc {
            get {
                return ResourceManager.GetString("http_func_delete_manual_batch_desc", resourceCulture);
            }
        }
        
        public static string http_func_delete_manual_batch_params {
            get {
                return ResourceManager.GetString("http_func_delete_manual_batch_params", resourceCulture);
            }
        }
        
        public static string http_func_export_dictionary {
            get {
                return ResourceManager.GetString("http_func_export_dictionary", resourceCulture);
            }
        }
        
        public static string http_func_export_dictionary_desc {
            get {
                return ResourceManager.GetString("http_func_export_dictionary_desc", resourceCulture);
            }
        }
        
        public static string http_func_export_dictionary_params {
            get {
                return ResourceManager.GetString("http_func_export_dictionary_params", resourceCulture);
            }
        }
        
        public static string http_func_fail_bad_files {
            get {
                return ResourceManager.GetString("http_func_fail_bad_files", resourceCulture);
            }
        }
        
        public static string http_func_fail_bad_files_desc {
            get {
                return ResourceManager.GetString("http_func_fail_bad_files_desc", resourceCulture);
            }
        }
        
        public static string http_func_fail_bad_files_params {
            get {
                return ResourceManager.GetString("http_func_fail_bad_files_params", resourceCulture);
            }
        }
        
        public static string http_func_get_all_local_printers {
            get {
                return ResourceManager.GetString("http_func_get_all_local_printers", resourceCulture);
            }
        }
        
        public static string http_func_get_all_local_printers_desc {
            get {
                return ResourceManager.GetString("http_func_get_all_local_printers_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_all_local_printers_params {
            get {
                return ResourceManager.GetString("http_func_get_all_local_printers_params", resourceCulture);
            }
        }
        
        public static string http_func_get_all_printer_sources {
            get {
                return ResourceManager.GetString("http_func_get_all_printer_sources", resourceCulture);
            }
        }
        
        public static string http_func_get_all_printer_sources_desc {
            get {
                return ResourceManager.GetString("http_func_get_all_printer_sources_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_all_printer_sources_params {
            get {
                return ResourceManager.GetString("http_func_get_all_printer_sources_params", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_IPO {
            get {
                return ResourceManager.GetString("http_func_get_blank_IPO", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_IPO_desc {
            get {
                return ResourceManager.GetString("http_func_get_blank_IPO_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_IPO_params {
            get {
                return ResourceManager.GetString("http_func_get_blank_IPO_params", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_ipo_triggers {
            get {
                return ResourceManager.GetString("http_func_get_blank_ipo_triggers", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_ipo_triggers_desc {
            get {
                return ResourceManager.GetString("http_func_get_blank_ipo_triggers_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_ipo_triggers_params {
            get {
                return ResourceManager.GetString("http_func_get_blank_ipo_triggers_params", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task {
            get {
                return ResourceManager.GetString("http_func_get_blank_task", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_desc {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_params {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_params", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template_desc {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template_name {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template_name", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template_name_desc {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template_name_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template_name_params {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template_name_params", resourceCulture);
            }
        }
        
        public static string http_func_get_blank_task_template_params {
            get {
                return ResourceManager.GetString("http_func_get_blank_task_template_params", resourceCulture);
            }
        }
        
        public static string http_func_get_error {
            get {
                return ResourceManager.GetString("http_func_get_error", resourceCulture);
            }
        }
        
        public static string http_func_get_error_desc {
            get {
                return ResourceManager.GetString("http_func_get_error_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_error_params {
            get {
                return ResourceManager.GetString("http_func_get_error_params", resourceCulture);
            }
        }
        
        public static string http_func_get_example_file_vars {
            get {
                return ResourceManager.GetString("http_func_get_example_file_vars", resourceCulture);
            }
        }
        
        public static string http_func_get_example_file_vars_desc {
            get {
                return ResourceManager.GetString("http_func_get_example_file_vars_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_example_file_vars_params {
            get {
                return ResourceManager.GetString("http_func_get_example_file_vars_params", resourceCulture);
            }
        }
        
        public static string http_func_get_input_supported_file_types {
            get {
                return ResourceManager.GetString("http_func_get_input_supported_file_types", resourceCulture);
            }
        }
        
        public static string http_func_get_input_supported_file_types_desc {
            get {
                return ResourceManager.GetString("http_func_get_input_supported_file_types_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_input_supported_file_types_params {
            get {
                return ResourceManager.GetString("http_func_get_input_supported_file_types_params", resourceCulture);
            }
        }
        
        public static string http_func_get_IPONames {
            get {
                return ResourceManager.GetString("http_func_get_IPONames", resourceCulture);
            }
        }
        
        public static string http_func_get_IPONames_desc {
            get {
                return ResourceManager.GetString("http_func_get_IPONames_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_IPONames_params {
            get {
                return ResourceManager.GetString("http_func_get_IPONames_params", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_message {
            get {
                return ResourceManager.GetString("http_func_get_lic_message", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_message_desc {
            get {
                return ResourceManager.GetString("http_func_get_lic_message_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_message_params {
            get {
                return ResourceManager.GetString("http_func_get_lic_message_params", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_status {
            get {
                return ResourceManager.GetString("http_func_get_lic_status", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_status_desc {
            get {
                return ResourceManager.GetString("http_func_get_lic_status_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_lic_status_params {
            get {
                return ResourceManager.GetString("http_func_get_lic_status_params", resourceCulture);
            }
        }
        
        public static string http_func_get_licence {
            get {
                return ResourceManager.GetString("http_func_get_licence", resourceCulture);
            }
        }
        
        public static string http_func_get_licence_desc {
            get {
                return ResourceManager.GetString("http_func_get_licence_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_licence_params {
            get {
                return ResourceManager.GetString("http_func_get_licence_params", resourceCulture);
            }
        }
        
        public static string http_func_get_log {
            get {
                return ResourceManager.GetString("http_func_get_log", resourceCulture);
            }
        }
        
        public static string http_func_get_log_desc {
            get {
                return ResourceManager.GetString("http_func_get_log_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_log_params {
            get {
                return ResourceManager.GetString("http_func_get_log_params", resourceCulture);
            }
        }
        
        public static string http_func_get_multi_blank_task_templates {
            get {
                return ResourceManager.GetString("http_func_get_multi_blank_task_templates", resourceCulture);
            }
        }
        
        public static string http_func_get_multi_blank_task_templates_desc {
            get {
                return ResourceManager.GetString("http_func_get_multi_blank_task_templates_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_multi_blank_task_templates_params {
            get {
                return ResourceManager.GetString("http_func_get_multi_blank_task_templates_params", resourceCulture);
            }
        }
        
        public static string http_func_get_paper_sizes_by_printer {
            get {
                return ResourceManager.GetString("http_func_get_paper_sizes_by_printer", resourceCulture);
            }
        }
        
        public static string http_func_get_paper_sizes_by_printer_desc {
            get {
                return ResourceManager.GetString("http_func_get_paper_sizes_by_printer_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_paper_sizes_by_printer_params {
            get {
                return ResourceManager.GetString("http_func_get_paper_sizes_by_printer_params", resourceCulture);
            }
        }
        
        public static string http_func_get_printer_supported_file_types {
            get {
                return ResourceManager.GetString("http_func_get_printer_supported_file_types", resourceCulture);
            }
        }
        
        public static string http_func_get_printer_supported_file_types_desc {
            get {
                return ResourceManager.GetString("http_func_get_printer_supported_file_types_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_printer_supported_file_types_params {
            get {
                return ResourceManager.GetString("http_func_get_printer_supported_file_types_params", resourceCulture);
            }
        }
        
        public static string http_func_get_supported_languages {
            get {
                return ResourceManager.GetString("http_func_get_supported_languages", resourceCulture);
            }
        }
        
        public static string http_func_get_supported_languages_desc {
            get {
                return ResourceManager.GetString("http_func_get_supported_languages_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_supported_languages_params {
            get {
                return ResourceManager.GetString("http_func_get_supported_languages_params", resourceCulture);
            }
        }
        
        public static string http_func_get_temp_password_lic {
            get {
                return ResourceManager.GetString("http_func_get_temp_password_lic", resourceCulture);
            }
        }
        
        public static string http_func_get_temp_password_lic_desc {
            get {
                return ResourceManager.GetString("http_func_get_temp_password_lic_desc", resourceCulture);
            }
        }
        
        public static string http_func_get_temp_password_lic_params {
            get {
                return ResourceManager.GetString("http_func_get_temp_password_lic_params", resourceCulture);
            }
        }
        
        public static string http_func_handshake {
            get {
                return ResourceManager.GetString("http_func_handshake", resourceCulture);
            }
        }
        
        public static string http_func_handshake_desc {
            get {
                return ResourceManager.GetString("http_func_handshake_desc", resourceCulture);
            }
        }
        
        public static string http_func_handshake_params {
            get {
                return ResourceManager.GetString("http_func_handshake_params", resourceCulture);
            }
        }
        
        public static string http_func_import_configs {
            get {
                return ResourceManager.GetString("http_func_import_configs", resourceCulture);
            }
        }
        
        public static string http_func_import_configs_desc {
            get {
                return ResourceManager.GetString("http_func_import_configs_desc", resourceCulture);
            }
        }
        
        public static string http_func_import_configs_params {
            get {
                return ResourceManager.GetString("http_func_import_configs_params", resourceCulture);
            }
        }
        
        public static string http_func_in_manual_batch {
            get {
                return ResourceManager.GetString("http_func_in_manual_batch", resourceCulture);
            }
        }
        
        public static string http_func_in_manual_batch_desc {
            get {
                return ResourceManager.GetString("http_func_in_manual_batch_desc", resourceCulture);
            }
        }
        
        public static string http_func_in_manual_batch_params {
            get {
                return ResourceManager.GetString("http_func_in_manual_batch_params", resourceCulture);
            }
        }
        
        public static string http_func_kill_service {
            get {
                return ResourceManager.GetString("http_func_kill_service", resourceCulture);
            }
        }
        
        public static string http_func_kill_service_desc {
            get {
                return ResourceManager.GetString("http_func_kill_service_desc", resourceCulture);
            }
        }
        
        public static string http_func_kill_service_params {
            get {
                return ResourceManager.GetString("http_func_kill_service_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_activate {
            get {
                return ResourceManager.GetString("http_func_licence_activate", resourceCulture);
            }
        }
        
        public static string http_func_licence_activate_desc {
            get {
                return ResourceManager.GetString("http_func_licence_activate_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_activate_params {
            get {
                return ResourceManager.GetString("http_func_licence_activate_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_check {
            get {
                return ResourceManager.GetString("http_func_licence_check", resourceCulture);
            }
        }
        
        public static string http_func_licence_check_desc {
            get {
                return ResourceManager.GetString("http_func_licence_check_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_check_hash {
            get {
                return ResourceManager.GetString("http_func_licence_check_hash", resourceCulture);
            }
        }
        
        public static string http_func_licence_check_hash_desc {
            get {
                return ResourceManager.GetString("http_func_licence_check_hash_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_check_hash_params {
            get {
                return ResourceManager.GetString("http_func_licence_check_hash_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_check_params {
            get {
                return ResourceManager.GetString("http_func_licence_check_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_deactivate {
            get {
                return ResourceManager.GetString("http_func_licence_deactivate", resourceCulture);
            }
        }
        
        public static string http_func_licence_deactivate_desc {
            get {
                return ResourceManager.GetString("http_func_licence_deactivate_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_deactivate_params {
            get {
                return ResourceManager.GetString("http_func_licence_deactivate_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_set {
            get {
                return ResourceManager.GetString("http_func_licence_set", resourceCulture);
            }
        }
        
        public static string http_func_licence_set_async {
            get {
                return ResourceManager.GetString("http_func_licence_set_async", resourceCulture);
            }
        }
        
        public static string http_func_licence_set_async_desc {
            get {
                return ResourceManager.GetString("http_func_licence_set_async_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_set_async_params {
            get {
                return ResourceManager.GetString("http_func_licence_set_async_params", resourceCulture);
            }
        }
        
        public static string http_func_licence_set_desc {
            get {
                return ResourceManager.GetString("http_func_licence_set_desc", resourceCulture);
            }
        }
        
        public static string http_func_licence_set_params {
            get {
                return ResourceManager.GetString("http_func_licence_set_params", resourceCulture);
            }
        }
        
        public static string http_func_license {
            get {
                return ResourceManager.GetString("http_func_license", resourceCulture);
            }
        }
        
        public static string http_func_license_desc {
            get {
                return ResourceManager.GetString("http_func_license_desc", resourceCulture);
            }
        }
        
        public static string http_func_license_params {
            get {
                return ResourceManager.GetString("http_func_license_params", resourceCulture);
            }
        }
        
        public static string http_func_list {
            get {
                return ResourceManager.GetString("http_func_list", resourceCulture);
            }
        }
        
        public static string http_func_list_desc {
            get {
                return ResourceManager.GetString("http_func_list_desc", resourceCulture);
            }
        }
        
        public static string http_func_list_params {
            get {
                return ResourceManager.GetString("http_func_list_params", resourceCulture);
            }
        }
        
        public static string http_func_local_directory_check {
            get {
                return ResourceManager.GetString("http_func_local_directory_check", resourceCulture);
            }
        }
        
        public static string http_func_local_directory_check_desc {
            get {
                return ResourceManager.GetString("http_func_local_directory_check_desc", resourceCulture);
            }
        }
        
        public static string http_func_local_directory_check_params {
            get {
                return ResourceManager.GetString("http_func_local_directory_check_params", resourceCulture);
            }
        }
        
        public static string http_func_logging_task {
            get {
                return ResourceManager.GetString("http_func_logging_task", resourceCulture);
            }
        }
        
        public static string http_func_logging_task_desc {
            get {
                return ResourceManager.GetString("http_func_logging_task_desc", resourceCulture);
            }
        }
        
        public static string http_func_logging_task_params {
            get {
                return ResourceManager.GetString("http_func_logging_task_params", resourceCulture);
            }
        }
        
        public static string http_func_logging_task_reserved {
            get {
                return ResourceManager.GetString("http_func_logging_task_reserved", resourceCulture);
            }
        }
        
        public static string http_func_logging_task_reserved_desc {
            get {
                return ResourceManager.GetString("http_func_logging_task_reserved_desc", resourceCulture);
            }
        }
        
        public static string http_func_logging_task_reserved_params {
            get {
                return ResourceManager.GetString("http_func_logging_task_reserved_params", resourceCulture);
            }
        }
        
        public static string http_func_man {
            get {
                return ResourceManager.GetString("http_func_man", resourceCulture);
            }
        }
        
        public static string http_func_man_desc {
            get {
                return ResourceManager.GetString("http_func_man_desc", resourceCulture);
            }
        }
        
        public static string http_func_man_params {
            get {
                return ResourceManager.GetString("http_func_man_params", resourceCulture);
            }
        }
        
        public static string http_func_out_manual_batch {
            get {
                return ResourceManager.GetString("http_func_out_manual_batch", resourceCulture);
            }
        }
        
        public static string http_func_out_manual_batch_desc {
            get {
                return ResourceManager.GetString("http_func_out_manual_batch_desc", resourceCulture);
            }
        }
        
        public static string http_func_out_manual_batch_params {
            get {
                return ResourceManager.GetString("http_func_out_manual_batch_params", resourceCulture);
            }
        }
        
        public static string http_func_possible_enums {
            get {
                return ResourceManager.GetString("http_func_possible_enums", resourceCulture);
            }
        }
        
        public static string http_func_possible_enums_desc {
            get {
                return ResourceManager.GetString("http_func_possible_enums_desc", resourceCulture);
            }
        }
        
        public static string http_func_possible_enums_params {
            get {
                return ResourceManager.GetString("http_func_possible_enums_params", resourceCulture);
            }
        }
        
        public static string http_func_purge_tasks {
            get {
                return ResourceManager.GetString("http_func_purge_tasks", resourceCulture);
            }
        }
        
        public static string http_func_purge_tasks_desc {
            get {
                return ResourceManager.GetString("http_func_purge_tasks_desc", resourceCulture);
            }
        }
        
        public static string http_func_purge_tasks_params {
            get {
                return ResourceManager.GetString("http_func_purge_tasks_params", resourceCulture);
            }
        }
        
        public static string http_func_restart_http_listener {
            get {
                return ResourceManager.GetString("http_func_restart_http_listener", resourceCulture);
            }
        }
        
        public static string http_func_restart_http_listener_desc {
            get {
                return ResourceManager.GetString("http_func_restart_http_listener_desc", resourceCulture);
            }
        }
        
        public static string http_func_restart_http_listener_params {
            get {
                return ResourceManager.GetString("http_func_restart_http_listener_params", resourceCulture);
            }
        }
        
        public static string http_func_save_all_configs {
            get {
                return ResourceManager.GetString("http_func_save_all_configs", resourceCulture);
            }
        }
        
        public static string http_func_save_all_configs_desc {
            get {
                return ResourceManager.GetString("http_func_save_all_configs_desc", resourceCulture);
            }
        }
        
        public static string http_func_save_all_configs_params {
            get {
                return ResourceManager.GetString("http_func_save_all_configs_params", resourceCulture);
            }
        }
        
        public static string http_func_service_status {
            get {
                return ResourceManager.GetString("http_func_service_status", resourceCulture);
            }
        }
        
        public static string http_func_service_status_desc {
            get {
                return ResourceManager.GetString("http_func_service_status_desc", resourceCulture);
            }
        }
        
        public static string http_func_service_status_params {
            get {
                return ResourceManager.GetString("http_func_service_status_params", resourceCulture);
            }
        }
        
        public static string http_func_set_credentials {
            get {
                return ResourceManager.GetString("http_func_set_credentials", resourceCulture);
            }
        }
        
        public static string http_func_set_credentials_desc {
            get {
                return ResourceManager.GetString("http_func_set_credentials_desc", resourceCulture);
            }
        }
        
        public static string http_func_set_credentials_params {
            get {
                return ResourceManager.GetString("http_func_set_credentials_params", resourceCulture);
            }
        }
        
        public static string http_func_set_licence {
            get {
                return ResourceManager.GetString("http_func_set_licence", resourceCulture);
            }
        }
        
        public static string http_func_set_licence_desc {
            get {
                return ResourceManager.GetString("http_func_set_licence_desc", resourceCulture);
            }
        }
        
        public static string http_func_set_licence_params {
            get {
                return ResourceManager.GetString("http_func_set_licence_params", resourceCulture);
            }
        }
        
        public static string http_func_set_mem {
            get {
                return ResourceManager.GetString("http_func_set_mem", resourceCulture);
            }
        }
        
        public static string http_func_set_mem_desc {
            get {
                return ResourceManager.GetString("http_func_set_mem_desc", resourceCulture);
            }
        }
        
        public static string http_func_set_mem_params {
            get {
                return ResourceManager.GetString("http_func_set_mem_params", resourceCulture);
            }
        }
        
        public static string http_func_special_character_replacements {
            get {
                return ResourceManager.GetString("http_func_special_character_replacements", resourceCulture);
            }
        }
        
        public static string http_func_special_character_replacements_desc {
            get {
                return ResourceManager.GetString("http_func_special_character_replacements_desc", resourceCulture);
            }
        }
        
        public static string http_func_special_character_replacements_params {
            get {
                return ResourceManager.GetString("http_func_special_character_replacements_params", resourceCulture);
            }
        }
        
        public static string http_func_start {
            get {
                return ResourceManager.GetString("http_func_start", resourceCulture);
            }
        }
        
        public static string http_func_start_desc {
            get {
                return ResourceManager.GetString("http_func_start_desc", resourceCulture);
            }
        }
        
        public static string http_func_start_IPO {
            get {
                return ResourceManager.GetString("http_func_start_IPO", resourceCulture);
            }
        }
        
        public static string http_func_start_IPO_desc {
            get {
                return ResourceManager.GetString("http_func_start_IPO_desc", resourceCulture);
            }
        }
        
        public static string http_func_start_IPO_params {
            get {
                return ResourceManager.GetString("http_func_start_IPO_params", resourceCulture);
            }
        }
        
        public static string http_func_start_params {
            get {
                return ResourceManager.GetString("http_func_start_params", resourceCulture);
            }
        }
        
        public static string http_func_start_stack {
            get {
                return ResourceManager.GetString("http_func_start_stack", resourceCulture);
            }
        }
        
        public static string http_func_start_stack_desc {
            get {
                return ResourceManager.GetString("http_func_start_stack_desc", resourceCulture);
            }
        }
        
        public static string http_func_start_stack_params {
            get {
                return ResourceManager.GetString("http_func_start_stack_params", resourceCulture);
            }
        }
        
        public static string http_func_status {
            get {
                return ResourceManager.GetString("http_func_status", resourceCulture);
            }
        }
        
        public static string http_func_status_desc {
            get {
                return ResourceManager.GetString("http_func_status_desc", resourceCulture);
            }
        }
        
        public static string http_func_status_params {
            get {
                return ResourceManager.GetString("http_func_status_params", resourceCulture);
            }
        }
        
        public static string http_func_stop {
            get {
                return ResourceManager.GetString("http_func_stop", resourceCulture);
            }
        }
        
        public static string http_func_stop_desc {
            get {
                return ResourceManager.GetString("http_func_stop_desc", resourceCulture);
            }
        }
        
        public static string http_func_stop_IPO {
            get {
                return ResourceManager.GetString("http_func_stop_IPO", resourceCulture);
            }
        }
        
        public static string http_func_stop_IPO_desc {
            get {
                return ResourceManager.GetString("http_func_stop_IPO_desc", resourceCulture);
            }
        }
        
        public static string http_func_stop_IPO_params {
            get {
                return ResourceManager.GetString("http_func_stop_IPO_params", resourceCulture);
            }
        }
        
        public static string http_func_stop_params {
            get {
                return ResourceManager.GetString("http_func_stop_params", resourceCulture);
            }
        }
        
        public static string http_func_stop_stack {
            get {
                return ResourceManager.GetString("http_func_stop_stack", resourceCulture);
            }
        }
        
        public static string http_func_stop_stack_desc {
            get {
                return ResourceManager.GetString("http_func_stop_stack_desc", resourceCulture);
            }
        }
        
        public static string http_func_stop_stack_params {
            get {
                return ResourceManager.GetString("http_func_stop_stack_params", resourceCulture);
            }
        }
        
        public static string http_func_task_start {
            get {
                return ResourceManager.GetString("http_func_task_start", resourceCulture);
            }
        }
        
        public static string http_func_task_start_desc {
            get {
                return ResourceManager.GetString("http_func_task_start_desc", resourceCulture);
            }
        }
        
        public static string http_func_task_start_params {
            get {
                return ResourceManager.GetString("http_func_task_start_params", resourceCulture);
            }
        }
        
        public static string http_func_task_stop {
            get {
                return ResourceManager.GetString("http_func_task_stop", resourceCulture);
            }
        }
        
        public static string http_func_task_stop_desc {
            get {
                return ResourceManager.GetString("http_func_task_stop_desc", resourceCulture);
            }
        }
        
        public static string http_func_task_stop_params {
            get {
                return ResourceManager.GetString("http_func_task_stop_params", resourceCulture);
            }
        }
        
        public static string http_func_tasks_get {
            get {
                return ResourceManager.GetString("http_func_tasks_get", resourceCulture);
            }
        }
        
        public static string http_func_tasks_get_desc {
            get {
                return ResourceManager.GetString("http_func_tasks_get_desc", resourceCulture);
            }
        }
        
        public static string http_func_tasks_get_params {
            get {
                return ResourceManager.GetString("http_func_tasks_get_params", resourceCulture);
            }
        }
        
        public static string http_func_tasks_status {
            get {
                return ResourceManager.GetString("http_func_tasks_status", resourceCulture);
            }
        }
        
        public static string http_func_tasks_status_desc {
            get {
                return ResourceManager.GetString("http_func_tasks_status_desc", resourceCulture);
            }
        }
        
        public static string http_func_tasks_status_params {
            get {
                return ResourceManager.GetString("http_func_tasks_status_params", resourceCulture);
            }
        }
        
        public static string http_message_no_parameter_supplied {
            get {
                return ResourceManager.GetString("http_message_no_parameter_supplied", resourceCulture);
            }
        }
        
        public static string http_message_unhandled_exception_1p {
            get {
                return ResourceManager.GetString("http_message_unhandled_exception_1p", resourceCulture);
            }
        }
        
        public static string http_message_unhandled_http_exception_2p {
            get {
                return ResourceManager.GetString("http_message_unhandled_http_exception_2p", resourceCulture);
            }
        }
        
        public static string http_msg_kill_time {
            get {
                return ResourceManager.GetString("http_msg_kill_time", resourceCulture);
            }
        }
        
        public static string http_msg_logging_not_set {
            get {
                return ResourceManager.GetString("http_msg_logging_not_set", resourceCulture);
            }
        }
        
        public static string http_msg_logging_not_set_1p {
            get {
                return ResourceManager.GetString("http_msg_logging_not_set_1p", resourceCulture);
            }
        }
        
        public static string http_msg_logging_set {
            get {
                return ResourceManager.GetString("http_msg_logging_set", resourceCulture);
            }
        }
        
        public static string http_msg_memory_not_set {
            get {
                return ResourceManager.GetString("http_msg_memory_not_set", resourceCulture);
            }
        }
        
        public static string http_msg_memory_not_set_1p {
            get {
                return ResourceManager.GetString("http_msg_memory_not_set_1p", resourceCulture);
            }
        }
        
        public static string http_msg_memory_set_1p {
            get {
                return ResourceManager.GetString("http_msg_memory_set_1p", resourceCulture);
            }
        }
        
        public static string http_msg_partial_text_extract_3p {
            get {
                return ResourceManager.GetString("http_msg_partial_text_extract_3p", resourceCulture);
            }
        }
        
        public static string http_msg_partial_text_extract_clean_3p {
            get {
                return ResourceManager.GetString("http_msg_partial_text_extract_clean_3p", resourceCulture);
            }
        }
        
        public static string http_msg_partial_text_extract_failed {
            get {
                return ResourceManager.GetString("http_msg_partial_text_extract_failed", resourceCulture);
            }
        }
        
        public static string http_msg_restart_failed {
            get {
                return ResourceManager.GetString("http_msg_restart_failed", resourceCulture);
            }
        }
        
        public static string http_msg_restart_imminent_1p {
            get {
                return ResourceManager.GetString("http_msg_restart_imminent_1p", resourceCulture);
            }
        }
        
        public static string http_noun_all_functions {
            get {
                return ResourceManager.GetString("http_noun_all_functions", resourceCulture);
            }
        }
        
        public static string http_noun_copyright {
            get {
                return ResourceManager.GetString("http_noun_copyright", resourceCulture);
            }
        }
        
        public static string http_noun_desc {
            get {
                return ResourceManager.GetString("http_noun_desc", resourceCulture);
            }
        }
        
        public static string http_noun_framework {
            get {
                return ResourceManager.GetString("http_noun_framework", resourceCulture);
            }
        }
        
        public static string http_noun_func {
            get {
                return ResourceManager.GetString("http_noun_func", resourceCulture);
            }
        }
        
        public static string http_noun_func_plural {
            get {
                return ResourceManager.GetString("http_noun_func_plural", resourceCulture);
            }
        }
        
        public static string http_noun_function_list {
            get {
                return ResourceManager.GetString("http_noun_function_list", resourceCulture);
            }
        }
        
        public static string http_noun_kill_time {
            get {
                return ResourceManager.GetString("http_noun_kill_time", resourceCulture);
            }
        }
        
        public static string http_noun_name {
            get {
                return ResourceManager.GetString("http_noun_name", resourceCulture);
            }
        }
        
        public static string http_noun_params {
            get {
                return ResourceManager.GetString("http_noun_params", resourceCulture);
            }
        }
        
        public static string http_noun_result {
            get {
                return ResourceManager.GetString("http_noun_result", resourceCulture);
            }
        }
        
        public static string http_noun_service {
            get {
                return ResourceManager.GetString("http_noun_service", resourceCulture);
            }
        }
        
        public static string http_noun_status {
            get {
                return ResourceManager.GetString("http_noun_status", resourceCulture);
            }
        }
        
        public static string http_noun_status_errored_received {
            get {
                return ResourceManager.GetString("http_noun_status_errored_received", resourceCulture);
            }
        }
        
        public static string http_noun_status_start_received {
            get {
                return ResourceManager.GetString("http_noun_status_start_received", resourceCulture);
            }
        }
        
        public static string http_noun_status_started {
            get {
                return ResourceManager.GetString("http_noun_status_started", resourceCulture);
            }
        }
        
        public static string http_noun_status_stop_received {
            get {
                return ResourceManager.GetString("http_noun_status_stop_received", resourceCulture);
            }
        }
        
        public static string http_noun_status_stopped {
            get {
                return ResourceManager.GetString("http_noun_status_stopped", resourceCulture);
            }
        }
        
        public static string http_noun_version {
            get {
                return ResourceManager.GetString("http_noun_version", resourceCulture);
            }
        }
        
        public static string input_log_bad_file_created_2p {
            get {
                return ResourceManager.GetString("input_log_bad_file_created_2p", resourceCulture);
            }
        }
        
        public static string input_log_bad_file_not_created {
            get {
                return ResourceManager.GetString("input_log_bad_file_not_created", resourceCulture);
            }
        }
        
        public static string input_log_busy {
            get {
                return ResourceManager.GetString("input_log_busy", resourceCulture);
            }
        }
        
        public static string input_log_error_moving_file_2p {
            get {
                return ResourceManager.GetString("input_log_error_moving_file_2p", resourceCulture);
            }
        }
        
        public static string input_log_file_accepted_1p {
            get {
                return ResourceManager.GetString("input_log_file_accepted_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_copied_but_not_deleted_1p {
            get {
                return ResourceManager.GetString("input_log_file_copied_but_not_deleted_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_file_is_ignored_1p {
            get {
                return ResourceManager.GetString("input_log_file_file_is_ignored_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_ignored_1p {
            get {
                return ResourceManager.GetString("input_log_file_ignored_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_ignored_or_no_match_1p {
            get {
                return ResourceManager.GetString("input_log_file_ignored_or_no_match_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_ignoring_1p {
            get {
                return ResourceManager.GetString("input_log_file_ignoring_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_job_failed_2p {
            get {
                return ResourceManager.GetString("input_log_file_job_failed_2p", resourceCulture);
            }
        }
        
        public static string input_log_file_no_match_1p {
            get {
                return ResourceManager.GetString("input_log_file_no_match_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_not_accessible_2p {
            get {
                return ResourceManager.GetString("input_log_file_not_accessible_2p", resourceCulture);
            }
        }
        
        public static string input_log_file_not_stable_1p {
            get {
                return ResourceManager.GetString("input_log_file_not_stable_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_ready_for_processing_1p {
            get {
                return ResourceManager.GetString("input_log_file_ready_for_processing_1p", resourceCulture);
            }
        }
        
        public static string input_log_file_retry_attempts_2p {
            get {
                return ResourceManager.GetString("input_log_file_retry_attempts_2p", resourceCulture);
            }
        }
        
        public static string input_log_file_unstable_1p {
            get {
                return ResourceManager.GetString("input_log_file_unstable_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_adding_batch_file {
            get {
                return ResourceManager.GetString("input_log_folder_adding_batch_file", resourceCulture);
            }
        }
        
        public static string input_log_folder_archive_file {
            get {
                return ResourceManager.GetString("input_log_folder_archive_file", resourceCulture);
            }
        }
        
        public static string input_log_folder_batch_file_1p {
            get {
                return ResourceManager.GetString("input_log_folder_batch_file_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_cancel_command {
            get {
                return ResourceManager.GetString("input_log_folder_cancel_command", resourceCulture);
            }
        }
        
        public static string input_log_folder_delaying_1p {
            get {
                return ResourceManager.GetString("input_log_folder_delaying_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_file_limit_1p {
            get {
                return ResourceManager.GetString("input_log_folder_file_limit_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_file_match_1p {
            get {
                return ResourceManager.GetString("input_log_folder_file_match_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_files_in_folder_1p {
            get {
                return ResourceManager.GetString("input_log_folder_files_in_folder_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_files_ready_1p {
            get {
                return ResourceManager.GetString("input_log_folder_files_ready_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_job_file {
            get {
                return ResourceManager.GetString("input_log_folder_job_file", resourceCulture);
            }
        }
        
        public static string input_log_folder_job_retrieval_1p {
            get {
                return ResourceManager.GetString("input_log_folder_job_retrieval_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_job_retrieval_done_1p {
            get {
                return ResourceManager.GetString("input_log_folder_job_retrieval_done_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_not_triggered {
            get {
                return ResourceManager.GetString("input_log_folder_not_triggered", resourceCulture);
            }
        }
        
        public static string input_log_folder_not_triggered_estimated_1p {
            get {
                return ResourceManager.GetString("input_log_folder_not_triggered_estimated_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_processing_matched_files_1p {
            get {
                return ResourceManager.GetString("input_log_folder_processing_matched_files_1p", resourceCulture);
            }
        }
        
        public static string input_log_folder_time_to_poll {
            get {
                return ResourceManager.GetString("input_log_folder_time_to_poll", resourceCulture);
            }
        }
        
        public static string input_log_folder_triggered {
            get {
                return ResourceManager.GetString("input_log_folder_triggered", resourceCulture);
            }
        }
        
        public static string input_log_folder_unstable {
            get {
                return ResourceManager.GetString("input_log_folder_unstable", resourceCulture);
            }
        }
        
        public static string input_log_full {
            get {
                return ResourceManager.GetString("input_log_full", resourceCulture);
            }
        }
        
        public static string input_log_job_output_folder_1p {
            get {
                return ResourceManager.GetString("input_log_job_output_folder_1p", resourceCulture);
            }
        }
        
        public static string input_log_making_ready {
            get {
                return ResourceManager.GetString("input_log_making_ready", resourceCulture);
            }
        }
        
        public static string input_log_memory_file_too_large_3p {
            get {
                return ResourceManager.GetString("input_log_memory_file_too_large_3p", resourceCulture);
            }
        }
        
        public static string input_log_memory_full_3p {
            get {
                return ResourceManager.GetString("input_log_memory_full_3p", resourceCulture);
            }
        }
        
        public static string input_log_set_path_1p {
            get {
                return ResourceManager.GetString("input_log_set_path_1p", resourceCulture);
            }
        }
        
        public static string input_log_validated_files_to_ignore_1p {
            get {
                return ResourceManager.GetString("input_log_validated_files_to_ignore_1p", resourceCulture);
            }
        }
        
        public static string input_log_variable_file_not_read_2p {
            get {
                return ResourceManager.GetString("input_log_variable_file_not_read_2p", resourceCulture);
            }
        }
        
        public static string input_server_batch_adding_file_1p {
            get {
                return ResourceManager.GetString("input_server_batch_adding_file_1p", resourceCulture);
            }
        }
        
        public static string input_server_batch_batch_created_1p {
            get {
                return ResourceManager.GetString("input_server_batch_batch_created_1p", resourceCulture);
            }
        }
        
        public static string input_server_batch_decoded {
            get {
                return ResourceManager.GetString("input_server_batch_decoded", resourceCulture);
            }
        }
        
        public static string input_server_batch_file_ready_2p {
            get {
                return ResourceManager.GetString("input_server_batch_file_ready_2p", resourceCulture);
            }
        }
        
        public static string input_server_batch_files_ready_1p {
            get {
                return ResourceManager.GetString("input_server_batch_files_ready_1p", resourceCulture);
            }
        }
        
        public static string io_log_badfile_retry_attempt_2p {
            get {
                return ResourceManager.GetString("io_log_badfile_retry_attempt_2p", resourceCulture);
            }
        }
        
        public static string io_log_created_2p {
            get {
                return ResourceManager.GetString("io_log_created_2p", resourceCulture);
            }
        }
        
        public static string io_log_error_1p {
            get {
                return ResourceManager.GetString("io_log_error_1p", resourceCulture);
            }
        }
        
        public static string io_log_error_stack_1p {
            get {
                return ResourceManager.GetString("io_log_error_stack_1p", resourceCulture);
            }
        }
        
        public static string io_log_file_added_3p {
            get {
                return ResourceManager.GetString("io_log_file_added_3p", resourceCulture);
            }
        }
        
        public static string io_log_files_added_2p {
            get {
                return ResourceManager.GetString("io_log_files_added_2p", resourceCulture);
            }
        }
        
        public static string io_log_files_added_3p {
            get {
                return ResourceManager.GetString("io_log_files_added_3p", resourceCulture);
            }
        }
        
        public static string io_log_files_removed_3p {
            get {
                return ResourceManager.GetString("io_log_files_removed_3p", resourceCulture);
            }
        }
        
        public static string io_log_start_1p {
            get {
                return ResourceManager.GetString("io_log_start_1p", resourceCulture);
            }
        }
        
        public static string io_log_start_attempt_2p {
            get {
                return ResourceManager.GetString("io_log_start_attempt_2p", resourceCulture);
            }
        }
        
        public static string io_log_stop_1p {
            get {
                return ResourceManager.GetString("io_log_stop_1p", resourceCulture);
            }
        }
        
        public static string io_log_stop_attempt_2p {
            get {
                return ResourceManager.GetString("io_log_stop_attempt_2p", resourceCulture);
            }
        }
        
        public static string io_log_stop_attempt_async_2p {
            get {
                return ResourceManager.GetString("io_log_stop_attempt_async_2p", resourceCulture);
            }
        }
        
        public static string io_log_stopwait_attempt_2p {
            get {
                return ResourceManager.GetString("io_log_stopwait_attempt_2p", resourceCulture);
            }
        }
        
        public static string io_log_waking {
            get {
                return ResourceManager.GetString("io_log_waking", resourceCulture);
            }
        }
        
        public static string ipo_busy {
            get {
                return ResourceManager.GetString("ipo_busy", resourceCulture);
            }
        }
        
        public static string ipo_files_waiting_work_1p {
            get {
                return ResourceManager.GetString("ipo_files_waiting_work_1p", resourceCulture);
            }
        }
        
        public static string ipo_log_already_started_or_error {
            get {
                return ResourceManager.GetString("ipo_log_already_started_or_error", resourceCulture);
            }
        }
        
        public static string ipo_log_calming_down {
            get {
                return ResourceManager.GetString("ipo_log_calming_down", resourceCulture);
            }
        }
        
        public static string ipo_log_file_id_1p {
            get {
                return ResourceManager.GetString("ipo_log_file_id_1p", resourceCulture);
            }
        }
        
        public static string ipo_log_file_match_added_5p {
            get {
                return ResourceManager.GetString("ipo_log_file_match_added_5p", resourceCulture);
            }
        }
        
        public static string ipo_log_grow_impatient_1p {
            get {
                return ResourceManager.GetString("ipo_log_grow_impatient_1p", resourceCulture);
            }
        }
        
        public static string ipo_log_no_errors {
            get {
                return ResourceManager.GetString("ipo_log_no_errors", resourceCulture);
            }
        }
        
        public static string ipo_log_not_ready {
            get {
                return ResourceManager.GetString("ipo_log_not_ready", resourceCulture);
            }
        }
        
        public static string ipo_log_polling_ready {
            get {
                return ResourceManager.GetString("ipo_log_polling_ready", resourceCulture);
            }
        }
        
        public static string ipo_log_ready {
            get {
                return ResourceManager.GetString("ipo_log_ready", resourceCulture);
            }
        }
        
        public static string ipo_log_ready_files_1p {
            get {
                return ResourceManager.GetString("ipo_log_ready_files_1p", resourceCulture);
            }
        }
        
        public static string ipo_log_trigger_added_6p {
            get {
                return ResourceManager.GetString("ipo_log_trigger_added_6p", resourceCulture);
            }
        }
        
        public static string ipo_log_trigger_groups_1p {
            get {
                return ResourceManager.GetString("ipo_log_trigger_groups_1p", resourceCulture);
            }
        }
        
        public static string ipo_log_updated {
            get {
                return ResourceManager.GetString("ipo_log_updated", resourceCulture);
            }
        }
        
        public static string ipo_move_file_to_post_1p {
            get {
                return ResourceManager.GetString("ipo_move_file_to_post_1p", resourceCulture);
            }
        }
        
        public static string ipo_restart_attempt_2p {
            get {
                return ResourceManager.GetString("ipo_restart_attempt_2p", resourceCulture);
            }
        }
        
        public static string ipo_restarted_1p {
            get {
                return ResourceManager.GetString("ipo_restarted_1p", resourceCulture);
            }
        }
        
        public static string ipo_worker_thread_started {
            get {
                return ResourceManager.GetString("ipo_worker_thread_started", resourceCulture);
            }
        }
        
        public static string is_licenced {
            get {
                return ResourceManager.GetString("is_licenced", resourceCulture);
            }
        }
        
        public static string is_not_licenced {
            get {
                return ResourceManager.GetString("is_not_licenced", resourceCulture);
            }
        }
        
        public static string LANG_ENG {
            get {
                return ResourceManager.GetString("LANG_ENG", resourceCulture);
            }
        }
        
        public static string log_cache_deleted {
            get {
                return ResourceManager.GetString("log_cache_deleted", resourceCulture);
            }
        }
        
        public static string log_daily_cleanup {
            get {
                return ResourceManager.GetString("log_daily_cleanup", resourceCulture);
            }
        }
        
        public static string log_daily_failed_1p {
            get {
                return ResourceManager.GetString("log_daily_failed_1p", resourceCulture);
            }
        }
        
        public static string log_null_line {
            get {
                return ResourceManager.GetString("log_null_line", resourceCulture);
            }
        }
        
        public static string log_priority_changed_1p {
            get {
                return ResourceManager.GetString("log_priority_changed_1p", resourceCulture);
            }
        }
        
        public static string log_sleeping {
            get {
                return ResourceManager.GetString("log_sleeping", resourceCulture);
            }
        }
        
        public static string log_starting_ready_1p {
            get {
                return ResourceManager.GetString("log_starting_ready_1p", resourceCulture);
            }
        }
        
        public static string log_worker_end {
            get {
                return ResourceManager.GetString("log_worker_end", resourceCulture);
            }
        }
        
        public static string msg_err_licence {
            get {
                return ResourceManager.GetString("msg_err_licence", resourceCulture);
            }
        }
        
        public static string msg_error_activating_1p {
            get {
                return ResourceManager.GetString("msg_error_activating_1p", resourceCulture);
            }
        }
        
        public static string msg_error_deactivating_1p {
            get {
                return ResourceManager.GetString("msg_error_deactivating_1p", resourceCulture);
            }
        }
        
        public static string msg_error_full_1p {
            get {
                return ResourceManager.GetString("msg_error_full_1p", resourceCulture);
            }
        }
        
        public static string msg_error_hash_check_1p {
            get {
                return ResourceManager.GetString("msg_error_hash_check_1p", resourceCulture);
            }
        }
        
        public static string msg_must_select_product {
            get {
                return ResourceManager.GetString("msg_must_select_product", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_busy {
            get {
                return ResourceManager.GetString("outproc_folder_log_busy", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_copying_to_1p {
            get {
                return ResourceManager.GetString("outproc_folder_log_copying_to_1p", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_file_copied_2p {
            get {
                return ResourceManager.GetString("outproc_folder_log_file_copied_2p", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_file_copied_3p {
            get {
                return ResourceManager.GetString("outproc_folder_log_file_copied_3p", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_file_count_1p {
            get {
                return ResourceManager.GetString("outproc_folder_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_prepped_1p {
            get {
                return ResourceManager.GetString("outproc_folder_log_prepped_1p", resourceCulture);
            }
        }
        
        public static string outproc_folder_log_prepping_1p {
            get {
                return ResourceManager.GetString("outproc_folder_log_prepping_1p", resourceCulture);
            }
        }
        
        public static string outproc_pending_delete_log_busy {
            get {
                return ResourceManager.GetString("outproc_pending_delete_log_busy", resourceCulture);
            }
        }
        
        public static string outproc_pending_delete_log_deleting_file_1p {
            get {
                return ResourceManager.GetString("outproc_pending_delete_log_deleting_file_1p", resourceCulture);
            }
        }
        
        public static string outproc_pending_delete_log_deleting_file_fail_2p {
            get {
                return ResourceManager.GetString("outproc_pending_delete_log_deleting_file_fail_2p", resourceCulture);
            }
        }
        
        public static string outproc_pending_delete_log_file_count_1p {
            get {
                return ResourceManager.GetString("outproc_pending_delete_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string outproc_pending_delete_log_file_deleted_1p {
            get {
                return ResourceManager.GetString("outproc_pending_delete_log_file_deleted_1p", resourceCulture);
            }
        }
        
        public static string output_archive_log_adding_to_2p {
            get {
                return ResourceManager.GetString("output_archive_log_adding_to_2p", resourceCulture);
            }
        }
        
        public static string output_archive_log_complete_1p {
            get {
                return ResourceManager.GetString("output_archive_log_complete_1p", resourceCulture);
            }
        }
        
        public static string output_archive_log_file_count_1p {
            get {
                return ResourceManager.GetString("output_archive_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string output_archive_log_time_to_add_3p {
            get {
                return ResourceManager.GetString("output_archive_log_time_to_add_3p", resourceCulture);
            }
        }
        
        public static string output_archive_log_time_to_save_2p {
            get {
                return ResourceManager.GetString("output_archive_log_time_to_save_2p", resourceCulture);
            }
        }
        
        public static string output_archive_zip_null {
            get {
                return ResourceManager.GetString("output_archive_zip_null", resourceCulture);
            }
        }
        
        public static string output_archive_zip_save_exception_1p {
            get {
                return ResourceManager.GetString("output_archive_zip_save_exception_1p", resourceCulture);
            }
        }
        
        public static string output_busy {
            get {
                return ResourceManager.GetString("output_busy", resourceCulture);
            }
        }
        
        public static string output_email_file_processed_2p {
            get {
                return ResourceManager.GetString("output_email_file_processed_2p", resourceCulture);
            }
        }
        
        public static string output_email_log_bad_port_1p {
            get {
                return ResourceManager.GetString("output_email_log_bad_port_1p", resourceCulture);
            }
        }
        
        public static string output_email_moving_files_1p {
            get {
                return ResourceManager.GetString("output_email_moving_files_1p", resourceCulture);
            }
        }
        
        public static string output_email_processing_file_2p {
            get {
                return ResourceManager.GetString("output_email_processing_file_2p", resourceCulture);
            }
        }
        
        public static string output_folder_log_busy {
            get {
                return ResourceManager.GetString("output_folder_log_busy", resourceCulture);
            }
        }
        
        public static string output_folder_log_copying_to_1p {
            get {
                return ResourceManager.GetString("output_folder_log_copying_to_1p", resourceCulture);
            }
        }
        
        public static string output_folder_log_file_copied_2p {
            get {
                return ResourceManager.GetString("output_folder_log_file_copied_2p", resourceCulture);
            }
        }
        
        public static string output_folder_log_file_copied_3p {
            get {
                return ResourceManager.GetString("output_folder_log_file_copied_3p", resourceCulture);
            }
        }
        
        public static string output_folder_log_file_count_1p {
            get {
                return ResourceManager.GetString("output_folder_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string output_folder_log_prepped_1p {
            get {
                return ResourceManager.GetString("output_folder_log_prepped_1p", resourceCulture);
            }
        }
        
        public static string output_folder_log_prepping_1p {
            get {
                return ResourceManager.GetString("output_folder_log_prepping_1p", resourceCulture);
            }
        }
        
        public static string output_null_1p {
            get {
                return ResourceManager.GetString("output_null_1p", resourceCulture);
            }
        }
        
        public static string output_null_log_file_gone_1p {
            get {
                return ResourceManager.GetString("output_null_log_file_gone_1p", resourceCulture);
            }
        }
        
        public static string output_null_nulling_file_1p {
            get {
                return ResourceManager.GetString("output_null_nulling_file_1p", resourceCulture);
            }
        }
        
        public static string output_pdf_file_converted_2p {
            get {
                return ResourceManager.GetString("output_pdf_file_converted_2p", resourceCulture);
            }
        }
        
        public static string output_pdf_file_not_converted_1p {
            get {
                return ResourceManager.GetString("output_pdf_file_not_converted_1p", resourceCulture);
            }
        }
        
        public static string output_pending_delete_log_busy {
            get {
                return ResourceManager.GetString("output_pending_delete_log_busy", resourceCulture);
            }
        }
        
        public static string output_pending_delete_log_deleting_file_1p {
            get {
                return ResourceManager.GetString("output_pending_delete_log_deleting_file_1p", resourceCulture);
            }
        }
        
        public static string output_pending_delete_log_deleting_file_fail_2p {
            get {
                return ResourceManager.GetString("output_pending_delete_log_deleting_file_fail_2p", resourceCulture);
            }
        }
        
        public static string output_pending_delete_log_file_count_1p {
            get {
                return ResourceManager.GetString("output_pending_delete_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string output_pending_delete_log_file_deleted_1p {
            get {
                return ResourceManager.GetString("output_pending_delete_log_file_deleted_1p", resourceCulture);
            }
        }
        
        public static string output_prepper_log_busy {
            get {
                return ResourceManager.GetString("output_prepper_log_busy", resourceCulture);
            }
        }
        
        public static string output_prepper_log_file_count_1p {
            get {
                return ResourceManager.GetString("output_prepper_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string output_print_pdf_separate_proc {
            get {
                return ResourceManager.GetString("output_print_pdf_separate_proc", resourceCulture);
            }
        }
        
        public static string output_printer_error_1p {
            get {
                return ResourceManager.GetString("output_printer_error_1p", resourceCulture);
            }
        }
        
        public static string output_printer_error_stack_1p {
            get {
                return ResourceManager.GetString("output_printer_error_stack_1p", resourceCulture);
            }
        }
        
        public static string output_printer_file_type_1p {
            get {
                return ResourceManager.GetString("output_printer_file_type_1p", resourceCulture);
            }
        }
        
        public static string output_printer_files_to_print_1p {
            get {
                return ResourceManager.GetString("output_printer_files_to_print_1p", resourceCulture);
            }
        }
        
        public static string output_printer_name_1p {
            get {
                return ResourceManager.GetString("output_printer_name_1p", resourceCulture);
            }
        }
        
        public static string output_printer_processing_file_1p {
            get {
                return ResourceManager.GetString("output_printer_processing_file_1p", resourceCulture);
            }
        }
        
        public static string output_server_batch_added_2p {
            get {
                return ResourceManager.GetString("output_server_batch_added_2p", resourceCulture);
            }
        }
        
        public static string output_server_batch_files_ready_1p {
            get {
                return ResourceManager.GetString("output_server_batch_files_ready_1p", resourceCulture);
            }
        }
        
        public static string output_server_batch_ready_1p {
            get {
                return ResourceManager.GetString("output_server_batch_ready_1p", resourceCulture);
            }
        }
        
        public static string output_server_batch_removing_batch_1p {
            get {
                return ResourceManager.GetString("output_server_batch_removing_batch_1p", resourceCulture);
            }
        }
        
        public static string output_zip_ready_zip_count_1p {
            get {
                return ResourceManager.GetString("output_zip_ready_zip_count_1p", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_compress_text {
            get {
                return ResourceManager.GetString("pdf_var_bool_compress_text", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_embed_full_fonts {
            get {
                return ResourceManager.GetString("pdf_var_bool_embed_full_fonts", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_encrypt {
            get {
                return ResourceManager.GetString("pdf_var_bool_encrypt", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_html_custom_margins {
            get {
                return ResourceManager.GetString("pdf_var_bool_html_custom_margins", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_html_landscape {
            get {
                return ResourceManager.GetString("pdf_var_bool_html_landscape", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_html_via_doc {
            get {
                return ResourceManager.GetString("pdf_var_bool_html_via_doc", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_html_via_pdf_engine {
            get {
                return ResourceManager.GetString("pdf_var_bool_html_via_pdf_engine", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_msg_custom_margins {
            get {
                return ResourceManager.GetString("pdf_var_bool_msg_custom_margins", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_output_to_tiff {
            get {
                return ResourceManager.GetString("pdf_var_bool_output_to_tiff", resourceCulture);
            }
        }
        
        public static string pdf_var_bool_tiff_skip_blank_pages {
            get {
                return ResourceManager.GetString("pdf_var_bool_tiff_skip_blank_pages", resourceCulture);
            }
        }
        
        public static string pdf_var_cad_background_color {
            get {
                return ResourceManager.GetString("pdf_var_cad_background_color", resourceCulture);
            }
        }
        
        public static string pdf_var_cad_height_pixels {
            get {
                return ResourceManager.GetString("pdf_var_cad_height_pixels", resourceCulture);
            }
        }
        
        public static string pdf_var_cad_pen_color {
            get {
                return ResourceManager.GetString("pdf_var_cad_pen_color", resourceCulture);
            }
        }
        
        public static string pdf_var_cad_width_pixels {
            get {
                return ResourceManager.GetString("pdf_var_cad_width_pixels", resourceCulture);
            }
        }
        
        public static string pdf_var_int_html_custom_margins_bottom {
            get {
                return ResourceManager.GetString("pdf_var_int_html_custom_margins_bottom", resourceCulture);
            }
        }
        
        public static string pdf_var_int_html_custom_margins_left {
            get {
                return ResourceManager.GetString("pdf_var_int_html_custom_margins_left", resourceCulture);
            }
        }
        
        public static string pdf_var_int_html_custom_margins_right {
            get {
                return ResourceManager.GetString("pdf_var_int_html_custom_margins_right", resourceCulture);
            }
        }
        
        public static string pdf_var_int_html_custom_margins_top {
            get {
                return ResourceManager.GetString("pdf_var_int_html_custom_margins_top", resourceCulture);
            }
        }
        
        public static string pdf_var_int_jpeg_quality {
            get {
                return ResourceManager.GetString("pdf_var_int_jpeg_quality", resourceCulture);
            }
        }
        
        public static string pdf_var_int_msg_custom_margins_bottom {
            get {
                return ResourceManager.GetString("pdf_var_int_msg_custom_margins_bottom", resourceCulture);
            }
        }
        
        public static string pdf_var_int_msg_custom_margins_left {
            get {
                return ResourceManager.GetString("pdf_var_int_msg_custom_margins_left", resourceCulture);
            }
        }
        
        public static string pdf_var_int_msg_custom_margins_right {
            get {
                return ResourceManager.GetString("pdf_var_int_msg_custom_margins_right", resourceCulture);
            }
        }
        
        public static string pdf_var_int_msg_custom_margins_top {
            get {
                return ResourceManager.GetString("pdf_var_int_msg_custom_margins_top", resourceCulture);
            }
        }
        
        public static string pdf_var_int_pixel_per_inch_resolution {
            get {
                return ResourceManager.GetString("pdf_var_int_pixel_per_inch_resolution", resourceCulture);
            }
        }
        
        public static string pdf_var_int_tiff_resolution {
            get {
                return ResourceManager.GetString("pdf_var_int_tiff_resolution", resourceCulture);
            }
        }
        
        public static string pdf_var_string_compliance {
            get {
                return ResourceManager.GetString("pdf_var_string_compliance", resourceCulture);
            }
        }
        
        public static string pdf_var_string_owner_password {
            get {
                return ResourceManager.GetString("pdf_var_string_owner_password", resourceCulture);
            }
        }
        
        public static string pdf_var_string_tiff_page_size {
            get {
                return ResourceManager.GetString("pdf_var_string_tiff_page_size", resourceCulture);
            }
        }
        
        public static string pdf_var_string_user_password {
            get {
                return ResourceManager.GetString("pdf_var_string_user_password", resourceCulture);
            }
        }
        
        public static string process_batch_sort_var_1p {
            get {
                return ResourceManager.GetString("process_batch_sort_var_1p", resourceCulture);
            }
        }
        
        public static string process_busy {
            get {
                return ResourceManager.GetString("process_busy", resourceCulture);
            }
        }
        
        public static string process_null_1p {
            get {
                return ResourceManager.GetString("process_null_1p", resourceCulture);
            }
        }
        
        public static string process_null_nulling_file_1p {
            get {
                return ResourceManager.GetString("process_null_nulling_file_1p", resourceCulture);
            }
        }
        
        public static string process_pending_delete_log_deleting_file_1p {
            get {
                return ResourceManager.GetString("process_pending_delete_log_deleting_file_1p", resourceCulture);
            }
        }
        
        public static string process_pending_delete_log_deleting_file_fail_2p {
            get {
                return ResourceManager.GetString("process_pending_delete_log_deleting_file_fail_2p", resourceCulture);
            }
        }
        
        public static string process_pending_delete_log_file_count_1p {
            get {
                return ResourceManager.GetString("process_pending_delete_log_file_count_1p", resourceCulture);
            }
        }
        
        public static string process_remove_var_1p {
            get {
                return ResourceManager.GetString("process_remove_var_1p", resourceCulture);
            }
        }
        
        public static string process_remove_var_removing_2p {
            get {
                return ResourceManager.GetString("process_remove_var_removing_2p", resourceCulture);
            }
        }
        
        public static string process_sort_batch_busy {
            get {
                return ResourceManager.GetString("process_sort_batch_busy", resourceCulture);
            }
        }
        
        public static string process_sort_batch_files_to_sort_1p {
            get {
                return ResourceManager.GetString("process_sort_batch_files_to_sort_1p", resourceCulture);
            }
        }
        
        public static string process_sort_batch_sorting_1p {
            get {
                return ResourceManager.GetString("process_sort_batch_sorting_1p", resourceCulture);
            }
        }
        
        public static string service_end_context_exception_1p {
            get {
                return ResourceManager.GetString("service_end_context_exception_1p", resourceCulture);
            }
        }
        
        public static string service_end_context_stack_1p {
            get {
                return ResourceManager.GetString("service_end_context_stack_1p", resourceCulture);
            }
        }
        
        public static string service_listener_was_null {
            get {
                return ResourceManager.GetString("service_listener_was_null", resourceCulture);
            }
        }
        
        public static string service_log_big_error_1p {
            get {
                return ResourceManager.GetString("service_log_big_error_1p", resourceCulture);
            }
        }
        
        public static string service_log_big_error_inner_stack_1p {
            get {
                return ResourceManager.GetString("service_log_big_error_inner_stack_1p", resourceCulture);
            }
        }
        
        public static string service_log_big_error_stack_1p {
            get {
                return ResourceManager.GetString("service_log_big_error_stack_1p", resourceCulture);
            }
        }
        
        public static string service_log_continuing {
            get {
                return ResourceManager.GetString("service_log_continuing", resourceCulture);
            }
        }
        
        public static string service_log_created {
            get {
                return ResourceManager.GetString("service_log_created", resourceCulture);
            }
        }
        
        public static string service_log_data_length_1p {
            get {
                return ResourceManager.GetString("service_log_data_length_1p", resourceCulture);
            }
        }
        
        public static string service_log_pausing {
            get {
                return ResourceManager.GetString("service_log_pausing", resourceCulture);
            }
        }
        
        public static string service_log_port_1p {
            get {
                return ResourceManager.GetString("service_log_port_1p", resourceCulture);
            }
        }
        
        public static string service_log_starting {
            get {
                return ResourceManager.GetString("service_log_starting", resourceCulture);
            }
        }
        
        public static string service_log_starting_tasks {
            get {
                return ResourceManager.GetString("service_log_starting_tasks", resourceCulture);
            }
        }
        
        public static string service_log_stopping {
            get {
                return ResourceManager.GetString("service_log_stopping", resourceCulture);
            }
        }
        
        public static string service_log_stopping_kill_time {
            get {
                return ResourceManager.GetString("service_log_stopping_kill_time", resourceCulture);
            }
        }
        
        public static string service_log_tasks_started {
            get {
                return ResourceManager.GetString("service_log_tasks_started", resourceCulture);
            }
        }
        
        public static string service_log_url_command_2p {
            get {
                return ResourceManager.GetString("service_log_url_command_2p", resourceCulture);
            }
        }
        
        public static string service_log_url_command_3p {
            get {
                return ResourceManager.GetString("service_log_url_command_3p", resourceCulture);
            }
        }
        
        public static string service_log_url_command_time_1p {
            get {
                return ResourceManager.GetString("service_log_url_command_time_1p", resourceCulture);
            }
        }
        
        public static string service_msg_local_access_only {
            get {
                return ResourceManager.GetString("service_msg_local_access_only", resourceCulture);
            }
        }
        
        public static string service_saving_tasks_and_settings {
            get {
                return ResourceManager.GetString("service_saving_tasks_and_settings", resourceCulture);
            }
        }
        
        public static string srvc_State_Paused {
            get {
                return ResourceManager.GetString("srvc_State_Paused", resourceCulture);
            }
        }
        
        public static string srvc_State_Resumed {
            get {
                return ResourceManager.GetString("srvc_State_Resumed", resourceCulture);
            }
        }
        
        public static string srvc_State_Started {
            get {
                return ResourceManager.GetString("srvc_State_Started", resourceCulture);
            }
        }
        
        public static string srvc_State_Stopped {
            get {
                return ResourceManager.GetString("srvc_State_Stopped", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string task_all_ipo_error_1p {
            get {
                return ResourceManager.GetString("task_all_ipo_error_1p", resourceCulture);
            }
        }
        
        public static string task_inputs_name_type_3p {
            get {
                return ResourceManager.GetString("task_inputs_name_type_3p", resourceCulture);
            }
        }
        
        public static string task_inputs_set_1p {
            get {
                return ResourceManager.GetString("task_inputs_set_1p", resourceCulture);
            }
        }
        
        public static string task_ipo_in_error_3p {
            get {
                return ResourceManager.GetString("task_ipo_in_error_3p", resourceCulture);
            }
        }
        
        public static string task_ipo_in_error_stack_1p {
            get {
                return ResourceManager.GetString("task_ipo_in_error_stack_1p", resourceCulture);
            }
        }
        
        public static string task_ipo_running_1p {
            get {
                return ResourceManager.GetString("task_ipo_running_1p", resourceCulture);
            }
        }
        
        public static string task_ipos_still_running_1p {
            get {
                return ResourceManager.GetString("task_ipos_still_running_1p", resourceCulture);
            }
        }
        
        public static string task_log_created_1p {
            get {
                return ResourceManager.GetString("task_log_created_1p", resourceCulture);
            }
        }
        
        public static string task_log_exported {
            get {
                return ResourceManager.GetString("task_log_exported", resourceCulture);
            }
        }
        
        public static string task_log_exporting {
            get {
                return ResourceManager.GetString("task_log_exporting", resourceCulture);
            }
        }
        
        public static string task_log_exporting_inputs_1p {
            get {
                return ResourceManager.GetString("task_log_exporting_inputs_1p", resourceCulture);
            }
        }
        
        public static string task_log_exporting_outputs_1p {
            get {
                return ResourceManager.GetString("task_log_exporting_outputs_1p", resourceCulture);
            }
        }
        
        public static string task_log_exporting_processes_1p {
            get {
                return ResourceManager.GetString("task_log_exporting_processes_1p", resourceCulture);
            }
        }
        
        public static string task_log_file_from_input_1p {
            get {
                return ResourceManager.GetString("task_log_file_from_input_1p", resourceCulture);
            }
        }
        
        public static string task_log_file_from_process_1p {
            get {
                return ResourceManager.GetString("task_log_file_from_process_1p", resourceCulture);
            }
        }
        
        public static string task_log_file_to_output_1p {
            get {
                return ResourceManager.GetString("task_log_file_to_output_1p", resourceCulture);
            }
        }
        
        public static string task_log_file_to_process_1p {
            get {
                return ResourceManager.GetString("task_log_file_to_process_1p", resourceCulture);
            }
        }
        
        public static string task_log_input_ready {
            get {
                return ResourceManager.GetString("task_log_input_ready", resourceCulture);
            }
        }
        
        public static string task_log_ipo_restart_attempt_2p {
            get {
                return ResourceManager.GetString("task_log_ipo_restart_attempt_2p", resourceCulture);
            }
        }
        
        public static string task_log_ipo_restarted_2p {
            get {
                return ResourceManager.GetString("task_log_ipo_restarted_2p", resourceCulture);
            }
        }
        
        public static string task_log_loaded_1p {
            get {
                return ResourceManager.GetString("task_log_loaded_1p", resourceCulture);
            }
        }
        
        public static string task_log_loading_1p {
            get {
                return ResourceManager.GetString("task_log_loading_1p", resourceCulture);
            }
        }
        
        public static string task_log_name_change_2p {
            get {
                return ResourceManager.GetString("task_log_name_change_2p", resourceCulture);
            }
        }
        
        public static string task_log_off_time {
            get {
                return ResourceManager.GetString("task_log_off_time", resourceCulture);
            }
        }
        
        public static string task_log_out_escrow_batch_file_1p {
            get {
                return ResourceManager.GetString("task_log_out_escrow_batch_file_1p", resourceCulture);
            }
        }
        
        public static string task_log_out_escrow_count_1p {
            get {
                return ResourceManager.GetString("task_log_out_escrow_count_1p", resourceCulture);
            }
        }
        
        public static string task_log_out_escrow_non_batch_file_1p {
            get {
                return ResourceManager.GetString("task_log_out_escrow_non_batch_file_1p", resourceCulture);
            }
        }
        
        public static string task_log_out_escrow_ready_count_1p {
            get {
                return ResourceManager.GetString("task_log_out_escrow_ready_count_1p", resourceCulture);
            }
        }
        
        public static string task_log_output_handler_busy {
            get {
                return ResourceManager.GetString("task_log_output_handler_busy", resourceCulture);
            }
        }
        
        public static string task_log_proc_escrow_batch_file_1p {
            get {
                return ResourceManager.GetString("task_log_proc_escrow_batch_file_1p", resourceCulture);
            }
        }
        
        public static string task_log_proc_escrow_count_1p {
            get {
                return ResourceManager.GetString("task_log_proc_escrow_count_1p", resourceCulture);
            }
        }
        
        public static string task_log_proc_escrow_non_batch_file_1p {
            get {
                return ResourceManager.GetString("task_log_proc_escrow_non_batch_file_1p", resourceCulture);
            }
        }
        
        public static string task_log_proc_escrow_ready_count_1p {
            get {
                return ResourceManager.GetString("task_log_proc_escrow_ready_count_1p", resourceCulture);
            }
        }
        
        public static string task_log_proc_folder_1p {
            get {
                return ResourceManager.GetString("task_log_proc_folder_1p", resourceCulture);
            }
        }
        
        public static string task_log_process_handler_busy {
            get {
                return ResourceManager.GetString("task_log_process_handler_busy", resourceCulture);
            }
        }
        
        public static string task_log_process_ready {
            get {
                return ResourceManager.GetString("task_log_process_ready", resourceCulture);
            }
        }
        
        public static string task_log_saver_complete {
            get {
                return ResourceManager.GetString("task_log_saver_complete", resourceCulture);
            }
        }
        
        public static string task_log_saver_failed_1p {
            get {
                return ResourceManager.GetString("task_log_saver_failed_1p", resourceCulture);
            }
        }
        
        public static string task_log_saver_stop {
            get {
                return ResourceManager.GetString("task_log_saver_stop", resourceCulture);
            }
        }
        
        public static string task_log_start_1p {
            get {
                return ResourceManager.GetString("task_log_start_1p", resourceCulture);
            }
        }
        
        public static string task_log_start_attempt_1p {
            get {
                return ResourceManager.GetString("task_log_start_attempt_1p", resourceCulture);
            }
        }
        
        public static string task_log_stop_1p {
            get {
                return ResourceManager.GetString("task_log_stop_1p", resourceCulture);
            }
        }
        
        public static string task_log_stop_aborted {
            get {
                return ResourceManager.GetString("task_log_stop_aborted", resourceCulture);
            }
        }
        
        public static string task_log_stop_attempt_1p {
            get {
                return ResourceManager.GetString("task_log_stop_attempt_1p", resourceCulture);
            }
        }
        
        public static string task_log_stopped {
            get {
                return ResourceManager.GetString("task_log_stopped", resourceCulture);
            }
        }
        
        public static string task_log_stopping {
            get {
                return ResourceManager.GetString("task_log_stopping", resourceCulture);
            }
        }
        
        public static string task_log_stopwait_attempt_1p {
            get {
                return ResourceManager.GetString("task_log_stopwait_attempt_1p", resourceCulture);
            }
        }
        
        public static string task_log_waiting_for_ipos {
            get {
                return ResourceManager.GetString("task_log_waiting_for_ipos", resourceCulture);
            }
        }
        
        public static string task_log_working_loop {
            get {
                return ResourceManager.GetString("task_log_working_loop", resourceCulture);
            }
        }
        
        public static string task_outputs_name_type_3p {
            get {
                return ResourceManager.GetString("task_outputs_name_type_3p", resourceCulture);
            }
        }
        
        public static string task_outputs_set_1p {
            get {
                return ResourceManager.GetString("task_outputs_set_1p", resourceCulture);
            }
        }
        
        public static string task_process_name_type_3p {
            get {
                return ResourceManager.GetString("task_process_name_type_3p", resourceCulture);
            }
        }
        
        public static string task_process_set_1p {
            get {
                return ResourceManager.GetString("task_process_set_1p", resourceCulture);
            }
        }
        
        public static string task_worker_thread_started {
            get {
                return ResourceManager.GetString("task_worker_thread_started", resourceCulture);
            }
        }
        
        public static string var_job_csv_char {
            get {
                return ResourceManager.GetString("var_job_csv_char", resourceCulture);
            }
        }
        
        public static string var_log_match_and_result_3p {
            get {
                return ResourceManager.GetString("var_log_match_and_result_3p", resourceCulture);
            }
        }
        
        public static string var_log_matcher_empty {
            get {
                return ResourceManager.GetString("var_log_matcher_empty", resourceCulture);
            }
        }
        
        public static string var_log_matcher_empty_count_2p {
            get {
                return ResourceManager.GetString("var_log_matcher_empty_count_2p", resourceCulture);
            }
        }
        
        public static string var_log_variable_comparrison_5p {
            get {
                return ResourceManager.GetString("var_log_variable_comparrison_5p", resourceCulture);
            }
        }
    }
}
