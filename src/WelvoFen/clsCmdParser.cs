using System;
using System.Collections;

namespace WelvoFen
{
    /// <summary>
    /// Groups the argument list into switches, each followed by its parameters, keyed by the switch
    /// name without its prefix. Names are case-sensitive.
    /// </summary>
    public class clsCmdParser
    {
        #region Private Member Variables
        Hashtable commands = new Hashtable();
        #endregion

        #region Public Properties

        #endregion

        #region Constructor and Parser
        public clsCmdParser(ref string[] args)
        {
            Parse(ref args);
        }

        private void Parse(ref string[] args)
        {
            bool bInputCommand = false;
            string inputCommand = "";
            ArrayList commandArgs = new ArrayList();

            foreach (string arg in args)
            {
                // A parameter that begins with '/' or '-' is taken as a new switch, for example a
                // path such as /tmp/x.
                if (arg.StartsWith("-") || arg.StartsWith("/"))
                {
                    // This looks like a command.
                    // If we already had a command finish parsing it.
                    if (bInputCommand)
                        this.AddCommand(inputCommand, commandArgs.ToArray());

                    // Save this command information
                    bInputCommand = true;
                    inputCommand = arg.Substring(1); // Strip off "-" or "/"
                    commandArgs.Clear();
                }
                else
                {
                    // Not a command, so must be a parameter
                    // Add this argument to command list
                    commandArgs.Add(arg);
                }
            }
            // Cleanup by passing last command if we have one
            if (bInputCommand)
                this.AddCommand(inputCommand, commandArgs.ToArray());
        }
        #endregion

        #region Public Methods
        // Adds command and arguments to cmdline hashtable
        public void AddCommand(string cmd, Array parms)
        {
            try
            {
                // The first occurrence of a switch wins, and later repeats are ignored.
                this.commands.Add(cmd, parms);
            }
            catch
            { }
            return;
        }
        // Gets command and arguments from byref passed hashtable, return 1 if doesnt exist else 0
        public int GetCommand(string cmd, out Array parms)
        {
            // Returns 0 if the switch is present and 1 otherwise. A switch with no parameters
            // yields an empty array, not null.
            parms = (Array)this.commands[cmd];
            if (null == parms)
                return (1);
            return (0);
        }
        #endregion
    }
}
