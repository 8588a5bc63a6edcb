using System;

namespace SilentPrintWebClient
{
    /// <summary>
    /// Holds every error type of the page as a nested class, so callers name them as
    /// Exceptions.ServerBusyException and so on. Each one derives straight from System.Exception
    /// with no shared base of its own, so catching the whole family means catching Exception. An
    /// instance of this outer class carries no state.
    /// </summary>
    public class Exceptions
    {
        /// <summary>
        /// Nothing reads an instance of this class; the nested types can be used without ever
        /// constructing it.
        /// </summary>
        public Exceptions()
        {
        }
        /// <summary>
        /// The server has reached its maximum thread limit, and unable to process the request.
        /// </summary>
        public class ServerBusyException : Exception
        {
            /// <summary>
            /// Passing null as the inner exception is accepted by System.Exception when there is
            /// no underlying cause.
            /// </summary>
            public ServerBusyException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public ServerBusyException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Error with one of the components of the SP(Service or Systemtray) when polling status
        /// </summary>
        public class SystemTrayTimerException : Exception
        {
            public SystemTrayTimerException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }


        /// <summary>
        /// Access to Client Page that is not through local web address.
        /// </summary>
        public class NonLocalAccessException : Exception
        {
            /// <summary>
            /// Raised when the Client Page is reached through anything other than the local web
            /// address.
            /// </summary>
            public NonLocalAccessException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Unable to connect to the Silent print service with port provided.
        /// </summary>
        public class ServicePortException : Exception
        {
            public ServicePortException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Throw when task name is not in the correct format.
        /// </summary>
        public class InvalidTaskNameException : Exception
        {
            public InvalidTaskNameException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// While the service rewites the configuration to file, message will be displayed stating to try again later.
        /// </summary>
        public class ConfigurationFileUpdateException : Exception
        {
            /// <summary>
            /// This is kept separate from WriteToFileException so the page can tell the user to
            /// retry while the service is rewriting its configuration, rather than report a plain
            /// write failure.
            /// </summary>
            public ConfigurationFileUpdateException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Web response received from the service is faulty or not present.
        /// </summary>
        public class WebResponseException : Exception
        {
            public WebResponseException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public WebResponseException(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// Throw when unable to deserialize from display.js.
        /// </summary>
        public class ParseDisplayException : System.Exception
        {
            /// <summary>
            /// Raised when the content of display.js cannot be deserialized.
            /// </summary>
            public ParseDisplayException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Value is null from user form posting, displays message to user.
        /// </summary>
        public class MissingValuesException : Exception
        {
            public MissingValuesException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public MissingValuesException(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// Task was not able to get deleted during the deletion process.
        /// </summary>
        public class TaskNotDeletedException : Exception
        {

            public TaskNotDeletedException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public TaskNotDeletedException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Task was renamed while a rename is in process.
        /// </summary>
        public class TaskRenamedException : Exception
        {
            public TaskRenamedException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Raised for a failure while starting a task. It carries only the message and inner
        /// exception it was given.
        /// </summary>
        public class StartTaskException : Exception
        {
            public StartTaskException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Error with any part of the updating a task process in the Client page(excluding renaming)
        /// </summary>
        public class UnsuccessfulTaskUpdateException : Exception
        {
            /// <summary>
            /// Renaming is outside this type, because a rename collision has its own
            /// TaskRenamedException.
            /// </summary>
            public UnsuccessfulTaskUpdateException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public UnsuccessfulTaskUpdateException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Error with any part of the creating a task process in the Client page.
        /// </summary>
        public class UnsuccessfulTaskCreationException : Exception
        {
            public UnsuccessfulTaskCreationException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public UnsuccessfulTaskCreationException(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// Values parsed from configuration xml file is not found.
        /// </summary>
        public class xmlConfigurationException : Exception
        {
            /// <summary>
            /// This type and MissingConfigurationException both describe values absent from the
            /// configuration xml file. They are distinct types, so a handler meant for either case
            /// has to list both.
            /// </summary>
            public xmlConfigurationException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
       /// <summary>
       /// Directory does not exist or is not reachable.
       /// </summary>
        public class NonExistentDirectoryException : Exception
        {
            public NonExistentDirectoryException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
       /// <summary>
       /// File does not exist or is not present in directory. 
       /// </summary>
        public class FileNotFoundException : Exception
        {
            /// <summary>
            /// This type has the same simple name as System.IO.FileNotFoundException but is
            /// unrelated to it. A catch for System.IO.FileNotFoundException will not catch this
            /// one, and a catch for this one will not catch the framework's. In any file that
            /// imports System.IO, qualify the name to avoid an ambiguous reference.
            /// </summary>
            public FileNotFoundException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public FileNotFoundException(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// An error occured when writing to file.
        /// </summary>
        public class WriteToFileException : Exception
        {
            public WriteToFileException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Error when deleting file.
        /// </summary>
        public class DeleteFileException : Exception
        {
            public DeleteFileException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
       /// <summary>
       /// Values not found in configuration xml file.
       /// </summary>
        public class MissingConfigurationException : Exception
        {
            /// <summary>
            /// Catching xmlConfigurationException does not catch this type; see the note there.
            /// </summary>
            public MissingConfigurationException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
            public MissingConfigurationException(string message)
                : base(message)
            {
            }
        }
        /// <summary>
        /// Error in creating row to HTML table.
        /// </summary>
        public class HTMLTableCreationException : Exception
        {
            public HTMLTableCreationException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Raised for a failure while selecting a row. It carries only the message and inner
        /// exception it was given.
        /// </summary>
        public class RowSelectionException : Exception
        {
            public RowSelectionException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Session waiting for configuration to load into Session variable object.
        /// </summary>
        public class SessionVariableException : Exception
        {
            /// <summary>
            /// Raised while the configuration has not yet been loaded into the Session object.
            /// </summary>
            public SessionVariableException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Variable not in configuration in Session object.
        /// </summary>
        public class NoVariableListException : Exception
        {
            public NoVariableListException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Application not running from server.
        /// </summary>
        public class SystemTrayNotRunningException : Exception
        {
            public SystemTrayNotRunningException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        /// <summary>
        /// Version of Silent Print has changed, Session being cleared and reloaded.
        /// </summary>
        public class InvalidSPVersionException : Exception
        {
            /// <summary>
            /// Raised when the Silent Print version changes. The summary above ties it to the
            /// Session being cleared and reloaded, so a handler that swallows it skips that reload.
            /// </summary>
            public InvalidSPVersionException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
        
        /// <summary>
        /// Display information of Client not there from SP installation.
        /// </summary>
        public class LicenceCredentialsException : Exception
        {
            public LicenceCredentialsException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }

}
