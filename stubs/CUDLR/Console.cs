// Stand-in for CUDLR's console (CUDLR.Console), which cannot be had here: keeps the lines the game logs to it, and
// runs a command line as the remote console would, calling the static method marked with that [Command].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CUDLR
{
    public static class Console
    {
        /// <summary>The lines logged to the console, in order.</summary>
        public static readonly List<string> Output = new List<string>();

        public static void Log(string message)
        {
            Output.Add(message);
        }

        /// <summary>
        /// Only a test's own call runs a command (in place of one typed in the remote console): runs the command
        /// named by the first word, with the other words as its arguments. Returns false when no command has that name.
        /// </summary>
        internal static bool Run(string commandLine)
        {
            var words = (commandLine ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return false;
            }

            var method = FindCommand(words[0]);
            if (method == null)
            {
                Log("unknown command: " + words[0]);
                return false;
            }

            var args = words.Skip(1).ToArray();
            method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { args });
            return true;
        }

        private static MethodInfo FindCommand(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types)
                {
                    foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    {
                        object[] attributes;
                        try
                        {
                            attributes = method.GetCustomAttributes(typeof(CommandAttribute), false);
                        }
                        catch (TypeLoadException)
                        {
                            // A method of another library whose attribute types this runtime cannot load.
                            continue;
                        }
                        foreach (CommandAttribute attribute in attributes)
                        {
                            if (string.Equals(attribute.m_command, name, StringComparison.OrdinalIgnoreCase))
                            {
                                return method;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
