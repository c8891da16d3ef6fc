namespace sync.My
{
    using System;
    using System.Collections;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using ApplicationServices = Microsoft.VisualBasic.ApplicationServices;

    [Microsoft.VisualBasic.CompilerServices.StandardModule, GeneratedCode("MyTemplate", "8.0.0.0"), HideModuleName]
    internal sealed partial class MyProject
    {
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        private static ThreadSafeObjectProvider<MyForms> m_MyFormsObjectProvider = new ThreadSafeObjectProvider<MyForms>();
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();
        private static readonly ThreadSafeObjectProvider<ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<ApplicationServices.User>();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        internal sealed partial class MyForms
        {
            [ThreadStatic]
            private static Hashtable m_FormBeingCreated;
            public AboutForm m_AboutForm;
            public BaseForm m_BaseForm;
            public EmailForm m_EmailForm;
            public PasswordDialog m_PasswordDialog;
            public PasswordEnterDialog m_PasswordEnterDialog;
            public Wizard m_Wizard;

            public AboutForm AboutForm
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_AboutForm = Create__Instance__<AboutForm>(this.m_AboutForm);
                    return this.m_AboutForm;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_AboutForm))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<AboutForm>(ref this.m_AboutForm);
                }
            }

            public BaseForm BaseForm
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_BaseForm = Create__Instance__<BaseForm>(this.m_BaseForm);
                    return this.m_BaseForm;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_BaseForm))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<BaseForm>(ref this.m_BaseForm);
                }
            }

            public EmailForm EmailForm
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_EmailForm = Create__Instance__<EmailForm>(this.m_EmailForm);
                    return this.m_EmailForm;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_EmailForm))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<EmailForm>(ref this.m_EmailForm);
                }
            }

            public PasswordDialog PasswordDialog
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_PasswordDialog = Create__Instance__<PasswordDialog>(this.m_PasswordDialog);
                    return this.m_PasswordDialog;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_PasswordDialog))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<PasswordDialog>(ref this.m_PasswordDialog);
                }
            }

            public PasswordEnterDialog PasswordEnterDialog
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_PasswordEnterDialog = Create__Instance__<PasswordEnterDialog>(this.m_PasswordEnterDialog);
                    return this.m_PasswordEnterDialog;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_PasswordEnterDialog))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<PasswordEnterDialog>(ref this.m_PasswordEnterDialog);
                }
            }

            public Wizard Wizard
            {
                [DebuggerNonUserCode]
                get
                {
                    this.m_Wizard = Create__Instance__<Wizard>(this.m_Wizard);
                    return this.m_Wizard;
                }
                [DebuggerNonUserCode]
                set
                {
                    if (ReferenceEquals(value, this.m_Wizard))
                    {
                        return;
                    }
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__<Wizard>(ref this.m_Wizard);
                }
            }

            [DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance) where T: Form
            {
                instance.Dispose();
                instance = default(T);
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public MyForms()
            {
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            internal Type GetType()
            {
                return typeof(MyForms);
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never), MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class MyWebServices
        {
            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            internal Type GetType()
            {
                return typeof(MyWebServices);
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public override string ToString()
            {
                return base.ToString();
            }
            [DebuggerHidden]
            private static T Create__Instance__<T>(T instance) where T: new()
            {
                if (instance == null)
                {
                    return new T();
                }
                return instance;
            }

            [DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default(T);
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public MyWebServices()
            {
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never), ComVisible(false)]
        internal sealed class ThreadSafeObjectProvider<T> where T: new()
        {
            [ThreadStatic]
            private static T m_ThreadStaticValue;

            internal T GetInstance
            {
                [DebuggerHidden]
                get
                {
                    if (m_ThreadStaticValue == null)
                    {
                        m_ThreadStaticValue = new T();
                    }
                    return m_ThreadStaticValue;
                }
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public ThreadSafeObjectProvider()
            {
            }
        }

        internal static MyComputer Computer
        {
            [HelpKeyword("My.Computer"), DebuggerHidden]
            get
            {
                return m_ComputerObjectProvider.GetInstance;
            }
        }

        internal static ApplicationServices.User User
        {
            [HelpKeyword("My.User"), DebuggerHidden]
            get
            {
                return m_UserObjectProvider.GetInstance;
            }
        }

        internal static MyForms Forms
        {
            [HelpKeyword("My.Forms"), DebuggerHidden]
            get
            {
                return m_MyFormsObjectProvider.GetInstance;
            }
        }

        internal static MyApplication Application
        {
            [HelpKeyword("My.Application"), DebuggerHidden]
            get
            {
                return m_AppObjectProvider.GetInstance;
            }
        }

        internal static MyWebServices WebServices
        {
            [HelpKeyword("My.WebServices"), DebuggerHidden]
            get
            {
                return m_MyWebServicesObjectProvider.GetInstance;
            }
        }
    }
}
