using System.Runtime.Versioning;
using Newtonsoft.Json;

namespace Solvelia.SSLVPN.EnrollmentBridge.Core.Handler
{
    /// <summary>
    /// Turns link or command-line input into alternating command-name/value arrays, rejecting
    /// tokens with characters outside the allowed set.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public static class ArgumentHandler
    {
        // Class handles passed in Arguments from the User or by Enrollment Url
        private static string[]? _appArgs;
        private static bool _usesWpf;
        private static bool _usesConsole;
        private static bool _usesCmdConsole;
        private static bool _startedByClient;
        private static bool _enrollmentForce;
        
        public static bool EnrollmenForce
        {
            get => _enrollmentForce;
        }

        /// <summary>
        /// Contains the validated App Arguments the User passed as input and
        /// converts links into command strings
        /// </summary>
        public static string[]? AppArgs
        {
            get => _appArgs;
            set => _appArgs = value;
        }
        
        public static bool UsesWpf
        {
            get => _usesWpf;
            set => _usesWpf = value;
        }
        
        public static bool UsesConsole
        {
            get => _usesConsole;
            set => _usesConsole = value;
        }
        
        public static bool UsesCmdConsole
        {
            get => _usesCmdConsole;
            set => _usesCmdConsole = value;
        }
        
        public static bool StartedByClient
        {
            get => _startedByClient;
            set => _startedByClient = value;
        }

        /// <summary>
        /// Gets the argument string from passed url and validates it for base64 string
        /// </summary>
        public static string[]? HandleUrlArgs(string[] args)
        {
            try {
                if (args.Length > 1)
                {
                    HandleMultiUrlArgs();
                    return null;

                }

                var validationString = args[0].Substring("spvpnclient://".Length);
                // url compares also to ending whitespace, replace it!
                validationString = validationString.Substring(0, validationString.Length - 1);
                
                // Segments separated by "##" become values; all must pass validation or null is
                // returned.
                return AppendUrlCommands(ValidateArgs(validationString.Split("##", StringSplitOptions.None)));
            }
            catch (Exception ex) {
                ConsoleLogger.LogErrorAndCloseApplication("An error occured preparing arguments for the enrollemnt", 1);
                return null;
            }
        }

        private static void CheckEnrollmentForce(string[] args)
        {
            foreach (var arg in args)
            {
                if (arg.Equals("/force"))
                {
                    _enrollmentForce = true;
                    ConsoleLogger.LogInformation("Recognized enrollment force");
                    return;
                }
            }
        }
        
        /// <summary>
        /// Pairs each value with a command name: ["t1","t2"] becomes
        /// ["ApplyEnrollTokenCommand","t1","NotImplementedCommand","t2"]. A null input stays null.
        /// </summary>
        private static string[]? AppendUrlCommands(string[]? args)
        {
            if (args != null)
            {
                var appendingArgs = new string[args.Length * 2];
                var itr = 0;
                for (var i = 0; i < args.Length; i++)
                {
                    if (i == 0)
                        appendingArgs[itr] = "ApplyEnrollTokenCommand";
                    else
                    {
                        appendingArgs[itr] = "NotImplementedCommand";
                    }

                    itr++;
                    appendingArgs[itr] = args[i];
                    itr++;
                }
                return appendingArgs;
            }

            return null;
        }

        private static void HandleMultiUrlArgs()
        {
            ConsoleLogger.LogErrorAndCloseApplication(
                "Multipe arguments aren't implemented with whitespaces, please consider trying a new link or copy the link in a more safe way",
                1);
        }

        /// <summary>
        /// Gets the argument string from commandline and validates it for base64 string
        /// </summary>
        public static string[]? HandleCmdArgs(string[] args)
        {
            CheckEnrollmentForce(args);
            
            return ChangeArgsToCommands(ValidateArgs(args));
        }

        /// <summary>
        /// Rewrites the array in place. "/dev" and "/force" pass through unchanged; any other "/"
        /// switch besides "/enroll" becomes a placeholder command.
        /// </summary>
        private static string[]? ChangeArgsToCommands(string[]? args)
        {
            if (args == null)
                return null;
            
            for (var i = 0; i < args.Length; i++)
            {
                // enroll command
                if (args[i].Equals("/enroll"))
                    args[i] = "ApplyEnrollTokenCommand";
                // Not able to parse commands with "/" -> converting them it myself
                else if (!args[i].Equals("/dev")
                         && !args[i].Equals("/force")
                         && args[i].StartsWith("/"))
                    args[i] = "NotImplementedCommand";
            }

            return args;
        }

        public static string[]? HandleSilentCmdArgs(string[] args)
        {
            CheckEnrollmentForce(args);
            // Silent switches are removed before validation, so a silent run otherwise follows the
            // normal command-line path.
            return ChangeArgsToCommands(ValidateArgs(args.RemoveSilentArg()));
        }

        private static string[] RemoveSilentArg(this string[] args)
        {
            var argList = new List<string>();
            foreach (var arg in args)
            {
                if (!arg.Equals("/s") && !arg.Equals("/silent"))
                    argList.Add(arg);
            }

            return argList.ToArray();
        }
        
        /// <summary>
        /// Validates if Arguments is valid base64 string, when it is valid returns arguments, otherwise will return null
        /// </summary>
        private static string[]? ValidateArgs(string[] validate)
        {
            if (AreValidArgs(validate))
                return validate;
            
            ConsoleLogger.LogWarning("Url does not contain valid base64 chars, please try again with another link");
            return null;
        }

        /// <summary>
        /// Method to evaluate if whole Argument String has the intended base64 chars
        /// Returns true, if base64 chars are present, otherwise returns false
        /// Example: if the whole arg String should be false, it returns false
        /// </summary>
        private static bool AreValidArgs(string[] args)
        {
            foreach (var arg in args)
            {
                if (!IsValidArg(arg))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// The allowed set is base64 and base64url letters plus '.', which covers dot-separated JWT
        /// segments. An empty argument passes.
        /// </summary>
        private static bool IsValidArg(string arg)
        {
            foreach (var ch in arg)
            {
                if (ch == '.')
                    continue;
                // '/' is allowed, which is why switches like "/enroll" survive validation.
                if (!"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=-_".Contains(ch))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if the App was started silently through the given AppArgs
        /// </summary>
        public static bool IsSilentStartup(string[] args)
        {
            foreach (var arg in args)
            {
                // Substring match, so any argument containing "/s" counts, including "/silent".
                if (arg.Contains("/s") || arg.Contains("/silent"))
                    return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Checks if the App was started because of an enrollment url (prefix)
        /// </summary>
        public static bool IsLinkStartup(string arg)
        {
            if (arg.StartsWith("spvpnclient://"))
                return true;
            return false;
        }

        /// <summary>
        /// Evaluates if the App is started by SSL-VPN-Client,
        /// mostly just for console logging
        /// </summary>
        public static bool IsProcessStart(string[] args)
        {
            foreach (var arg in args)
            {
                if (arg.Equals("/client"))
                {
                    _startedByClient = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the AppArgs if valid
        /// </summary>
        public static void StoreCommands(string[] args)
        {
            // if given more than link or not even number not pair so catch it
            try {
                if (args.Length > 2 || args.Length % 2 != 0)
                {
                    var argList = args.ToList();
                    argList.Insert(0, "");
                    argList.Insert(1, args.Length.ToString());
                }

                AppArgs = args;
            } catch(Exception ex) {
                ConsoleLogger.LogErrorAndCloseApplication("An error occured, while preparing arguments for the enrollement", 1);
            }
        }

        /// <summary>
        /// Enables development mode when the development parameter was passed
        /// </summary>
        public static void HandleDevelopmentTest()
        {
            if (_appArgs == null)
                return;
            foreach (var arg in _appArgs)
            {
                if (arg == "/dev")
                {
                    Utilities.JwtDecoder.IsDevelopment = true;
                    ConsoleLogger.LogInformation("Recognized Development, initializing development public key");
                    return;
                }
            }
        }
    }
}
