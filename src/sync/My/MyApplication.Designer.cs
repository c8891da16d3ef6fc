namespace sync.My
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using ApplicationServices = Microsoft.VisualBasic.ApplicationServices;

    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyApplication : ApplicationServices.WindowsFormsApplicationBase
    {
        [STAThread, DebuggerHidden, EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static void Main(string[] Args)
        {
            try
            {
                Application.SetCompatibleTextRenderingDefault(ApplicationServices.WindowsFormsApplicationBase.UseCompatibleTextRendering);
            }
            finally
            {
            }
            MyProject.Application.Run(Args);
        }

        private void MyApplication_Startup(object sender, ApplicationServices.StartupEventArgs e)
        {
            MySettingsProperty.Settings.version = (int)Register.main.Version(!MySettingsProperty.Settings.useappdata, MyProject.Application.Info.Version.ToString());
        }

        private void MyApplication_StartupNextInstance(object sender, ApplicationServices.StartupNextInstanceEventArgs e)
        {
            MyProject.Forms.BaseForm.ShowMain();
        }

        private void MyApplication_UnhandledException(object sender, ApplicationServices.UnhandledExceptionEventArgs e)
        {
            ErrorHandler.HandleError(e.Exception, "");
            Interaction.MsgBox("An unexpected error has occurred that has caused the application to close.\r\nPlease notify the support team at support@helpdesk.example\r\nDetails: " + e.Exception.Message, MsgBoxStyle.Exclamation, "Unexpected Error");
            e.ExitApplication = true;
            ProjectData.EndApp();
        }

        [DebuggerStepThrough]
        public MyApplication() : base(Microsoft.VisualBasic.ApplicationServices.AuthenticationMode.Windows)
        {
            this.UnhandledException += new ApplicationServices.UnhandledExceptionEventHandler(this.MyApplication_UnhandledException);
            this.Startup += new ApplicationServices.StartupEventHandler(this.MyApplication_Startup);
            this.StartupNextInstance += new ApplicationServices.StartupNextInstanceEventHandler(this.MyApplication_StartupNextInstance);
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
            this.SaveMySettingsOnExit = true;
            this.ShutdownStyle = ApplicationServices.ShutdownMode.AfterMainFormCloses;
        }

        [DebuggerStepThrough]
        protected override void OnCreateMainForm()
        {
            this.MainForm = MyProject.Forms.BaseForm;
        }
    }
}
