/*
 * Registers the add-in under the task ID "TestProject" and stores the single constructed instance
 * in a static field exposed through Instance; Run does nothing but return 0.
 */
using System;
using Bentley.MstnPlatformNET;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET.InteropServices;

namespace TestProject
{
    [AddInAttribute(MdlTaskID="TestProject")]
    public sealed class MS_dotNET_Template : AddIn
    {
        private static MS_dotNET_Template s_App;

        MS_dotNET_Template(System.IntPtr mdlDesc) : base(mdlDesc)
        {
            s_App = this;
        }

        internal static MS_dotNET_Template Instance
        {
            get { return s_App; }
        }

        protected override int Run(string[] commandLine)
        {
                return 0;
        }
    }
}
