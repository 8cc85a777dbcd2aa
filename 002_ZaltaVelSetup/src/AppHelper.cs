/*
 * Holds the setup wizard's shared navigation state: the main form, one instance of every page, and
 * the ordered page list for the chosen wizard type. Init must run first. It stores the form,
 * creates the pages and builds the Install sequence, after which LoadWizard can rebuild the list
 * for another type. Next and Back walk that list from the form's current page and skip pages whose
 * CanLoad is false. Every load goes through LoadControl, which initializes the page, makes it
 * current and refreshes the buttons, and SetErrorControl records a failure and jumps straight to
 * the fatal-error page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZaltaVel.Setup
{
    public static class AppHelper
    {
        /// <summary>
        /// Set by Init. Every status, button and navigation call here dereferences it, so none of
        /// them may run before Init.
        /// </summary>
        public static frmMain Form = null;

        /// <summary>
        /// Built once in Init. LoadWizard picks from these same instances, so any state a page
        /// holds survives switching wizard types.
        /// </summary>
        private static List<ISetupCtrl> AllControls = null;

        public static List<ISetupCtrl> SetupControls = null;

        /// <summary>
        /// Both lookups search the current sequence, so they are null until LoadWizard has run;
        /// every sequence LoadWizard builds contains both pages.
        /// </summary>
        public static ISetupCtrl StartupControl => SetupControls.FirstOrDefault(i => i is ctrl_Welcome);

        public static ISetupCtrl FatalControl => SetupControls.FirstOrDefault(i => i is ctrl_End_FatalError);

        /// <summary>
        /// Written only by SetErrorControl, together with FatalDescription.
        /// </summary>
        public static Exception FatalError = null;
        public static string FatalDescription = string.Empty;
        
        public static void Init(frmMain frm)
        {
            Form = frm;
            
            AllControls = new List<ISetupCtrl>();
            AllControls.Add(new ctrl_Welcome());
            AllControls.Add(new ctrl_TermsAndService());
            AllControls.Add(new ctrl_Discovery());
            AllControls.Add(new ctrl_WizardTypeSelect());
            AllControls.Add(new ctrl_SelectInstallFolder());
            AllControls.Add(new ctrl_SelectHttpPort());
            AllControls.Add(new ctrl_SelectExistingInstall());
            AllControls.Add(new ctrl_DeployFiles());
            AllControls.Add(new ctrl_Install_Redistributables());
            AllControls.Add(new ctrl_UninstallCleanup());
            AllControls.Add(new ctrl_ServiceInstall());
            AllControls.Add(new ctrl_ServiceUnInstall());
            AllControls.Add(new ctrl_ServiceControl_Start());
            AllControls.Add(new ctrl_ServiceControl_Stop());
            AllControls.Add(new ctrl_End_Install());
            AllControls.Add(new ctrl_End_FatalError());
            AllControls.Add(new ctrl_End_UnInstall());

            LoadWizard(WizardType.Install);
        }

        public static List<Setup.CftInstall> CFTInstalls = new List<CftInstall>();

        /// <summary>
        /// Rebuilds the sequence as four shared opening pages, then the pages for the type, then
        /// the fatal-error page last. For Install that gives twelve pages, with ctrl_DeployFiles at
        /// index 6 and ctrl_End_FatalError at 11; Update gives eleven and UnInstall ten. First
        /// throws if Init has not filled AllControls, and a type outside the three cases gets only
        /// the opening pages and the fatal page.
        /// </summary>
        public static void LoadWizard(WizardType type)
        {
            SetupControls = new List<ISetupCtrl>();

            SetupControls.Add(AllControls.First(i => i is ctrl_Welcome));
            SetupControls.Add(AllControls.First(i => i is ctrl_TermsAndService));
            SetupControls.Add(AllControls.First(i => i is ctrl_Discovery));
            SetupControls.Add(AllControls.First(i => i is ctrl_WizardTypeSelect));

            //Choose the wizard
            switch (type)
            {
                case WizardType.Install:
                    SetupControls.Add(AllControls.First(i => i is ctrl_SelectInstallFolder));
                    SetupControls.Add(AllControls.First(i => i is ctrl_SelectHttpPort));
                    SetupControls.Add(AllControls.First(i => i is ctrl_DeployFiles));
                    SetupControls.Add(AllControls.First(i => i is ctrl_Install_Redistributables));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceInstall));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceControl_Start));
                    SetupControls.Add(AllControls.First(i => i is ctrl_End_Install));
                    break;
                case WizardType.Update:
                    SetupControls.Add(AllControls.First(i => i is ctrl_SelectExistingInstall));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceControl_Stop));
                    SetupControls.Add(AllControls.First(i => i is ctrl_DeployFiles));
                    SetupControls.Add(AllControls.First(i => i is ctrl_Install_Redistributables));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceControl_Start));
                    SetupControls.Add(AllControls.First(i => i is ctrl_End_Install));
                    break;
                case WizardType.UnInstall:
                    SetupControls.Add(AllControls.First(i => i is ctrl_SelectExistingInstall));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceControl_Stop));
                    SetupControls.Add(AllControls.First(i => i is ctrl_ServiceUnInstall));
                    SetupControls.Add(AllControls.First(i => i is ctrl_UninstallCleanup));
                    SetupControls.Add(AllControls.First(i => i is ctrl_End_UnInstall));
                    break;
            }

            SetupControls.Add(AllControls.First(i => i is ctrl_End_FatalError));
        }

        /// <summary>
        /// The text is trimmed before it is passed on, so a null text throws.
        /// </summary>
        public static void SetStatusText(string text, Color? foreColor = null, Color? backColor = null)
        {
            Form.SetStatusText(text.Trim(), foreColor, backColor);
        }

        /// <summary>
        /// This method is called so the next and back buttons will be properly updated
        /// </summary>
        public static void UpdateButtonState()
        {
            Form.UpdateButtonState();
        }
        
        /// <summary>
        /// This is -1 when the form's current page is not in the sequence, in which case
        /// LoadNextControl starts its search at index 0.
        /// </summary>
        private static int ControlIdx => SetupControls.IndexOf(Form.CurrentControl);

        /// <summary>
        /// Steps forward from the current page to the first page whose CanLoad is true. When the
        /// search runs past the end, the indexer throws, the catch ends the loop and the current
        /// page stays. Example: from index 5, with index 6 refusing to load, index 7 is loaded.
        /// </summary>
        public static void LoadNextControl()
        {
            ISetupCtrl ctrl = null;

            var idx = ControlIdx;
            while (ctrl == null)
            {
                idx++;
                try
                {
                    if (SetupControls[idx].CanLoad)
                    {
                        ctrl = SetupControls[idx];
                    }
                }
                catch
                {
                    ctrl = null;
                    break;
                }
            }

            if (ctrl != null)
            {
                LoadControl(ctrl);
            }
        }

        /// <summary>
        /// Mirrors LoadNextControl but searches backwards. Passing index 0 raises the out-of-range
        /// exception that ends the search with no change.
        /// </summary>
        public static void LoadPrevControl()
        {
            ISetupCtrl ctrl = null;

            var idx = ControlIdx;
            while (ctrl == null)
            {
                idx--;
                try
                {
                    if (SetupControls[idx].CanLoad)
                    {
                        ctrl = SetupControls[idx];
                    }
                }
                catch
                {
                    ctrl = null;
                    break;
                }
            }

            if (ctrl != null)
            {
                LoadControl(ctrl);
            }
        }

        /// <summary>
        /// Loads by position only if that page allows it, and otherwise returns silently. An index
        /// outside the sequence throws.
        /// </summary>
        public static void LoadControl(int idx)
        {
            var ctrl = SetupControls[idx];

            if (!ctrl.CanLoad)
            { 
                return;
            }
            LoadControl(ctrl);
        }

        /// <summary>
        /// The page's Init runs before it becomes current, and the button refresh comes last so it
        /// happens after the page has changed.
        /// </summary>
        public static void LoadControl(ISetupCtrl ctrl)
        {
            ctrl.Init();
            Form.CurrentControl = ctrl;
            
            UpdateButtonState();
        }

        /// <summary>
        /// FatalError and FatalDescription are assigned before LoadControl runs the fatal page's
        /// Init, and the red status is set after the page switch.
        /// </summary>
        public static void SetErrorControl(Exception e, string messageBoxHistory)
        {
            FatalError = e;
            FatalDescription = messageBoxHistory;
            LoadControl(FatalControl);

            SetStatusText("An error has occured", Color.Red);
        }
    }
}
