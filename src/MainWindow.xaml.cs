/*
 * Drives a six-page setup wizard that gathers deployment choices into an MSIAdminViewModel and
 * then runs one of two setup routines on it. The constructor stores the view model as the
 * DataContext, and every handler casts DataContext back to reach it, so the view model and the
 * _stage field are the state all handlers share. Next and Back first collapse every stage panel,
 * then show one panel and update _stage; which panel they pick depends on SinglePC and
 * SettingsOnNetwork. Finish checks the product code, calls SetupForSinglePC or SetupForPCNetwork,
 * and on success moves to the closing page. Info buttons load help text into a shared popup, and
 * closing the window opens the output folder if the generated MSI is there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Forms;

namespace MSI_AdminTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Closing-page messages; btnFinish_Click picks one by MultiPC and writes it to the view
        /// model's FinishedMessage.
        /// </summary>
        private const string _ModifiedMSIMessage            = "That's it!\n\n ReadAndWriteConfig.msi\n\n is ready for deployment.";
        private const string _CentralFolderMessage          = "That's it!\n\n Your computer is now all set to use \n\n Read&Write.";
        /// <summary>
        /// Help texts for the info buttons, each shown through ShowPopUpWindow.
        /// </summary>
        private const string _UniqueLogins                  = "This is when each user signs into Windows with their own User Account. \n\nIf 'No', individual Read&Write logins can be set up in the Read&Write App.";
        private const string _ProductCode                   = "Your Product Code can be found in the onboarding email sent to you after purchasing Read&Write.";
        private const string _NetworkFolder                 = "This should be a shared folder on your network with read/write permissions.";
        private const string _UserSettings                  = "Store user settings on a shared network folder \n\n e.g \\\\SERVER1\\MyFolder\\ReadAndWrite \n\n OR \n\n Store user settings in the Windows User Profile \n\n e.g C:\\Users\\username\\AppData\\Roaming\\Jalnetro\\ReadAndWrite\\12";
        private const string _InformationLink               = "Need more help?";
        private const string _SeeHowLink                    = "See how.";       
        /// <summary>
        /// Current wizard page; it starts as Stage1 because that is the enum's zero value, and both
        /// navigation handlers switch on it.
        /// </summary>
        private Stage _stage;
        public MainWindow()
        {
            InitializeComponent();
            // The view model is held only through DataContext; each handler casts it back, so a
            // DataContext of another type would make those casts throw InvalidCastException.
            MSIAdminViewModel _mv = new MSIAdminViewModel();
            DataContext = _mv;
        }

        /// <summary>
        /// Picks the shared settings folder; on cancel the path keeps its old value, and Stage4's
        /// Next stays blocked while that path is empty.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if(fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _mv.NetworkSettingsPath = fbd.SelectedPath;
            }
            // The WinForms dialog is disposed once its result has been read.
            fbd.Dispose();
        }

        /// <summary>
        /// Picks the folder for the output MSI, the same folder Window_Closing checks for
        /// ReadAndWriteConfig.msi.
        /// </summary>
        private void BrowseButton1_Click(object sender, RoutedEventArgs e)
        {
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _mv.OutputMSIPath = fbd.SelectedPath;
            }
            fbd.Dispose();
        }

        /// <summary>
        /// Moves one page back by the same conditions Next used going forward; all panels are
        /// hidden first so that only the chosen page ends up visible.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {            
            HideAllStages();
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            switch (_stage)
            {
                case Stage.Stage2:
                    Stage1.Visibility = Visibility.Visible;
                    _stage = Stage.Stage1;
                    break;
                case Stage.Stage3:
                    if (_mv.SinglePC)
                    {
                        Stage2.Visibility = Visibility.Visible;
                        _stage = Stage.Stage2;
                    }
                    else
                    {
                        Stage1.Visibility = Visibility.Visible;
                        _stage = Stage.Stage1;
                    }
                    // The single-PC forward route collapses spDeployMSI on its way to Stage5, so
                    // going back shows it again.
                    spDeployMSI.Visibility = Visibility.Visible;
                    break;
                case Stage.Stage4:
                    Stage3.Visibility = Visibility.Visible;
                    _stage = Stage.Stage3;
                    break;
                // Going back from Stage5 mirrors the forward route. Single PC returns to Stage2,
                // the logins question. Network settings return to Stage4, the folder page. Profile
                // settings return to Stage3.
                case Stage.Stage5:
                    if (_mv.SinglePC)
                    {
                        Stage2.Visibility = Visibility.Visible;
                        _stage = Stage.Stage2;
                    }                       
                    else if (_mv.SettingsOnNetwork)
                    {
                        Stage4.Visibility = Visibility.Visible;
                        txtUserSettings.Focus();
                        _stage = Stage.Stage4;
                    }
                    else
                    {                        
                        Stage3.Visibility = Visibility.Visible;
                        _stage = Stage.Stage3;
                    }
                    spDeployMSI.Visibility = Visibility.Visible;
                    btnFinish.Visibility = Visibility.Collapsed;
                    btnNext.Visibility = Visibility.Visible;
                    break;
                case Stage.Stage6:
                    Stage4.Visibility = Visibility.Visible;                    
                    _stage = Stage.Stage5;
                    btnNext.Content = "Next";
                    break;
                default:
                    break;
            }
            // The first page has nothing before it, so Back is hidden there and shown on every
            // other page.
            if(_stage == Stage.Stage1)
            {
                btnBack.Visibility = Visibility.Collapsed;
            }
            else { 
                btnBack.Visibility = Visibility.Visible;
            }            
        }
        

        /// <summary>
        /// Moves one page forward. For example, a multi-PC deployment with settings on the network
        /// goes Stage1, Stage3, Stage4, Stage5, while one with settings in the profile skips
        /// Stage4.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            HideAllStages();
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            switch (_stage)
            {
                // A single computer goes to the logins question (Stage2), then to the product code
                // page. The settings-location questions apply only to deployments on many computers.
                case Stage.Stage1:
                    if (_mv.SinglePC)
                    {
                        Stage2.Visibility = Visibility.Visible;
                        _stage = Stage.Stage2;
                    }
                    else
                    {
                        Stage3.Visibility = Visibility.Visible;
                        _stage = Stage.Stage3;
                    }
                    break;
                case Stage.Stage2:
                    Stage5.Visibility = Visibility.Visible;
                    _stage = Stage.Stage5;

                    // On the single-PC route spDeployMSI is hidden on the product-code page;
                    // btnBack_Click shows it again.
                    spDeployMSI.Visibility = Visibility.Collapsed;
                    break;

                case Stage.Stage3:
                    if (_mv.SettingsOnNetwork)
                    {
                        Stage4.Visibility = Visibility.Visible;
                        // Focus goes to the settings path box so the folder can be typed straight
                        // away.
                        txtUserSettings.Focus();
                        _stage = Stage.Stage4;
                    }
                    else
                    {
                        Stage5.Visibility = Visibility.Visible;
                        _stage = Stage.Stage5;
                    }
                    break;
                case Stage.Stage4:
                    // An empty settings path keeps the user on Stage4; the early return also skips
                    // the button updates below, so the buttons stay as they were.
                    if (String.IsNullOrEmpty(_mv.NetworkSettingsPath))
                    {                        
                        Stage4.Visibility = Visibility.Visible;
                        return;
                    }
                    else
                    {
                        Stage5.Visibility = Visibility.Visible;
                        _stage = Stage.Stage5;
                    }
                    break;
                default:
                    break;
            }
            // Stage5 is the last input page, so Finish takes the place of Next there.
            if (_stage == Stage.Stage5)
            {
                btnNext.Visibility          = Visibility.Collapsed;
                btnFinish.Visibility        = Visibility.Visible;
            }
            else
            {
                btnNext.Visibility          = Visibility.Visible;
                btnFinish.Visibility        = Visibility.Collapsed;
            }               
            btnBack.Visibility               = Visibility.Visible;
        }

        /// <summary>
        /// Collapses all six stage panels; callers then make exactly one visible.
        /// </summary>
        private void HideAllStages()
        {
            Stage1.Visibility               = Visibility.Collapsed;
            Stage2.Visibility               = Visibility.Collapsed;
            Stage3.Visibility               = Visibility.Collapsed;
            Stage4.Visibility               = Visibility.Collapsed;
            Stage5.Visibility               = Visibility.Collapsed;
            Stage6.Visibility               = Visibility.Collapsed;
        }

        /// <summary>
        /// Wizard pages in order; Stage6 is reached only through a successful Finish.
        /// </summary>
        public enum Stage
        {
            Stage1,
            Stage2,
            Stage3,
            Stage4,
            Stage5,
            Stage6
        };

        /// <summary>
        /// Opens the feedback form by handing its address to Process.Start.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("https://goo.gl/forms/lX1ruv36dhmVTBHr2");
        }

        /// <summary>
        /// Runs setup after checking the product code. A null or empty code, or any length other
        /// than 8 (for example "ABC1234", 7 characters), shows a message and returns with every
        /// button still enabled; "ABCD1234" passes.
        /// </summary>
        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            bool _setupSuccess = false;
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            //check product code is valid
            if (String.IsNullOrEmpty(_mv.ProductCode))
            {
                System.Windows.MessageBox.Show("Please enter a valid Product Code", this.Title);
                return;
            }
            if(_mv.ProductCode.Length != 8)
            {
                System.Windows.MessageBox.Show("Please enter a valid Product Code", this.Title);
                return;
            }

            // Finish and Back are disabled while setup runs, so it can't be started twice or left
            // midway; they are enabled again only if it fails.
            btnFinish.IsEnabled     = false;
            btnBack.IsEnabled       = false;

            if (_mv.SinglePC)
            {
                _setupSuccess = _mv.SetupForSinglePC();
            }
            else
            {
                _setupSuccess = _mv.SetupForPCNetwork();
            }

            //update message
            if (_setupSuccess)
            {
                HideAllStages();
                Stage6.Visibility = Visibility.Visible;
                _stage = Stage.Stage6;
                // The message is chosen by MultiPC, while the setup routine above was chosen by
                // SinglePC.
                if (_mv.MultiPC)
                {
                    _mv.FinishedMessage = _ModifiedMSIMessage;
                }
                else
                {
                    _mv.FinishedMessage = _CentralFolderMessage;
                }               
                // After success only Close and the feedback link remain, so the wizard can't be
                // stepped back into.
                btnFinish.Visibility     = Visibility.Collapsed;
                btnBack.Visibility       = Visibility.Collapsed;
                btnClose.Visibility      = Visibility.Visible;
                hpFeedback.Visibility    = Visibility.Visible;
                return;
            }
            else
            {
                btnFinish.IsEnabled     = true;
                btnBack.IsEnabled       = true;
                System.Windows.MessageBox.Show("Setup has not been completed, please try again or contact support@vendor.example", this.Title);
            }

        }

        /// <summary>
        /// Shutting the application down closes the window, which fires Window_Closing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MSIAdminViewModel _mv = (MSIAdminViewModel)this.DataContext;
            // The check is the output folder joined to the fixed MSI file name; when the file is
            // there, the folder itself is opened so the user can see the result.
            if (System.IO.File.Exists(_mv.OutputMSIPath + "\\ReadAndWriteConfig.msi"))
            {
                System.Diagnostics.Process.Start(_mv.OutputMSIPath);
            }
        }

        private void infoLogins_Click(object sender, RoutedEventArgs e)
        {
            // Only the logins help shows the extra link; closeButton_Click hides it again.
            tbSeeHowLink.Visibility = Visibility.Visible;
            ShowPopUpWindow(_UniqueLogins);
        }

        private void infoSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowPopUpWindow(_UserSettings);
        }

        private void infoNetworkFolder_Click(object sender, RoutedEventArgs e)
        {
            ShowPopUpWindow(_NetworkFolder);
        }

        /// <summary>
        /// Sets the text before opening, so the popup never shows the previous topic's text.
        /// </summary>
        private void ShowPopUpWindow(string _text)
        {
            tbInformationText.Text = _text;
            InformationPopup.IsOpen = true;
        }

        private void InformationPopup_Opened(object sender, EventArgs e)
        {
            // Focus has no effect on an element that isn't focusable, so Focusable is set first
            // and keyboard focus then moves into the popup.
            InformationPopup.Child.Focusable = true;
            InformationPopup.Child.Focus();
        }

        private void infoProductCode_Click(object sender, RoutedEventArgs e)
        {            
            ShowPopUpWindow(_ProductCode);
        }

        /// <summary>
        /// Closes the popup but, unlike closeButton_Click, leaves tbSeeHowLink as it is.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            InformationPopup.IsOpen = false;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            tbSeeHowLink.Visibility = Visibility.Collapsed;
            InformationPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the help page on the multi-user setup tool; Hyperlink_RequestNavigate_3 opens the
        /// same address.
        /// </summary>
        private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.vendor.example/help/deployment-option-2---using-the-multi-user-setup-tool");
        }

        /// <summary>
        /// Opens the help page on shared logins.
        /// </summary>
        private void Hyperlink_RequestNavigate_2(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.vendor.example/help/creating-shared-ids-within-readwrite");
        }

        /// <summary>
        /// Leaves the welcome screen and shows the home panel together with the container that
        /// holds the stage panels.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            StageWelcome.Visibility = Visibility.Collapsed;
            dpHome.Visibility = Visibility.Visible;
            spStages.Visibility = Visibility.Visible;
        }

        private void Hyperlink_RequestNavigate_3(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.vendor.example/help/deployment-option-2---using-the-multi-user-setup-tool");
        }
    }
}
