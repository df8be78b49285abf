// Stand-in for CUDLR's command attribute (CUDLR.CommandAttribute), which cannot be had here: marks a static method
// (taking nothing, or the command's arguments as string[]) as a console command.
using System;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string command, string description, bool runOnMainThread = true)
        {
            m_command = command;
            m_help = description;
            m_runOnMainThread = runOnMainThread;
        }

        public string m_command;
        public string m_help;
        public bool m_runOnMainThread;
    }
}
