/*
 * Single entry object for the two ways this program can be told what to open. Launch runs
 * command-line parsing, and HandleData forwards WM_COPYDATA payloads. Each handler is optional,
 * and a null one makes its call do nothing.
 */
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
    public class PPTLauncher
    {
        public CommandsParser CommandsParser
        {
            get;
            set;
        }

        public LauncherDataHandler LauncherDataHandler
        {
            get;
            set;
        }

        public void Launch()
        {
            if (CommandsParser != null)
            {
                CommandsParser.Parse();
            }
        }

        public void HandleData(COPYDATASTRUCT cdata)
        {
            if (LauncherDataHandler != null)
            {
                LauncherDataHandler.Handle(cdata);
            }
        }
    }
}
