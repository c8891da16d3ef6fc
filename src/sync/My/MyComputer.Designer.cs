namespace sync.My
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using Devices = Microsoft.VisualBasic.Devices;

    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyComputer : Devices.Computer
    {
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
        public MyComputer()
        {
        }
    }
}
