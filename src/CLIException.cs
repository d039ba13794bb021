using System;

namespace Sytatix
{
    /// <summary>
    /// Represents a known launch failure.  The value of the ExitCode
    /// is used as the process exit code.  Integer instead of Code to make intent clear.
    /// </summary>
    class CLIException : Exception
    {
        private readonly short _exitCode;
        private readonly string _message;

        /// <summary>
        /// The message is looked up once from ReturnCodes, and an unlisted code gets "Unknown". The
        /// base Exception message stays at its default, so callers read ThisMessage.
        /// </summary>
        public CLIException(short exitCode)
        {
            _exitCode = exitCode;
            _message = ReturnCodes.GetExitCodeMessage(exitCode);
        }

        public short ExitCode
        {
            get { return _exitCode; }
        }

        public string ThisMessage
        {
            get { return _message; }
        }
    }
}
