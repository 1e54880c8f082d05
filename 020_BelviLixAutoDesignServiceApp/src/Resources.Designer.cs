namespace BelviLix.AutoDesign.ServiceApp {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("BelviLix.AutoDesign.ServiceApp.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ErrorGRPCInitFailed {
            get {
                return ResourceManager.GetString("ErrorGRPCInitFailed", resourceCulture);
            }
        }

        internal static string ErrorGRPCMethodNotSupported {
            get {
                return ResourceManager.GetString("ErrorGRPCMethodNotSupported", resourceCulture);
            }
        }

        internal static string ErrorGRPCMethodUnknown {
            get {
                return ResourceManager.GetString("ErrorGRPCMethodUnknown", resourceCulture);
            }
        }

        internal static string ErrorGRPCOperationFailed {
            get {
                return ResourceManager.GetString("ErrorGRPCOperationFailed", resourceCulture);
            }
        }

        internal static string ErrorNavigationFailed {
            get {
                return ResourceManager.GetString("ErrorNavigationFailed", resourceCulture);
            }
        }

        internal static string ErrorNavigationNotifyFailed {
            get {
                return ResourceManager.GetString("ErrorNavigationNotifyFailed", resourceCulture);
            }
        }

        internal static string InfoAppInitializing {
            get {
                return ResourceManager.GetString("InfoAppInitializing", resourceCulture);
            }
        }

        internal static string InfoExitCode {
            get {
                return ResourceManager.GetString("InfoExitCode", resourceCulture);
            }
        }

        internal static string InfoGRPCHandshakeOK {
            get {
                return ResourceManager.GetString("InfoGRPCHandshakeOK", resourceCulture);
            }
        }

        internal static string InfoGRPCOperationEnded {
            get {
                return ResourceManager.GetString("InfoGRPCOperationEnded", resourceCulture);
            }
        }

        internal static string InfoGRPCOperationStart {
            get {
                return ResourceManager.GetString("InfoGRPCOperationStart", resourceCulture);
            }
        }

        internal static string InfoGRPCOperationSuccessful {
            get {
                return ResourceManager.GetString("InfoGRPCOperationSuccessful", resourceCulture);
            }
        }

        internal static string InfoNavigating {
            get {
                return ResourceManager.GetString("InfoNavigating", resourceCulture);
            }
        }

        internal static string InfoNavigationEnd {
            get {
                return ResourceManager.GetString("InfoNavigationEnd", resourceCulture);
            }
        }

        internal static string InfoNavigationRequested {
            get {
                return ResourceManager.GetString("InfoNavigationRequested", resourceCulture);
            }
        }

        internal static string InfoNavigationStart {
            get {
                return ResourceManager.GetString("InfoNavigationStart", resourceCulture);
            }
        }

        internal static string InfoStatus {
            get {
                return ResourceManager.GetString("InfoStatus", resourceCulture);
            }
        }

        internal static string InfoViewAdded {
            get {
                return ResourceManager.GetString("InfoViewAdded", resourceCulture);
            }
        }

        internal static string InfoViewerEnabled {
            get {
                return ResourceManager.GetString("InfoViewerEnabled", resourceCulture);
            }
        }

        internal static string InfoViewSet {
            get {
                return ResourceManager.GetString("InfoViewSet", resourceCulture);
            }
        }
    }
}
