// Stand-in for System.DirectoryServices.AccountManagement (PrincipalContext, ContextType: Windows'
// domain and local accounts), compiled into the setup in place of the framework assembly, which Mono
// lacks, when it is not built on Windows (AccountManagement.targets). Only the members the setup calls.
//
// This machine is in no domain: a Domain context fails as it does outside one. A Machine context
// checks a name and password against the local accounts file named by the environment variable
// LOCAL_ACCOUNTS_FILE (the setup start sets it to accounts.txt beside this file): one account a line,
// "name:password", '#' starts a comment line. Names ignore case and may carry this machine's name or
// "." before a backslash; passwords must match exactly.
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message)
        {
        }
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
            if (contextType != ContextType.Machine)
            {
                throw new PrincipalServerDownException("The server could not be contacted.");
            }
        }

        public bool ValidateCredentials(string userName, string password)
        {
            string name = userName ?? "";
            int slash = name.IndexOf('\\');
            if (slash >= 0)
            {
                string machine = name.Substring(0, slash);
                if (machine != "." && !machine.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                name = name.Substring(slash + 1);
            }

            string file = Environment.GetEnvironmentVariable("LOCAL_ACCOUNTS_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }

            return File.ReadAllLines(file)
                .Where(line => !line.StartsWith("#") && line.IndexOf(':') > 0)
                .Any(line => line.Substring(0, line.IndexOf(':')).Equals(name, StringComparison.OrdinalIgnoreCase)
                    && line.Substring(line.IndexOf(':') + 1) == password);
        }

        public void Dispose()
        {
        }
    }
}
