/*
 * Backs a setup wizard that prepares a multi-user installer configuration either on one PC or
 * through a network share and a customised MSI. Paired boolean properties, bound to radio buttons,
 * choose the flow. SetupForSinglePC builds ProgramData folders, writes a Setup.ini, copies admin
 * files from the installed product and stores ProductCode in HKLM. SetupForPCNetwork optionally
 * builds the network folders, then copies a template MSI to OutputMSIPath and rewrites three of
 * its properties. NetworkSettingsPath is shared state: CreateNetworkFolders may extend or remap
 * it, and CreateMSI reads the result, so folder creation has to run first.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Forms.Application;
using Path = System.IO.Path;

namespace MSI_AdminTool
{
    /// <summary>
    /// Each pair of radio-button properties is kept complementary: a setter writes the other
    /// property's backing field directly and raises change events for both names, so the pair stays
    /// consistent without one setter calling the other.
    /// </summary>
    public class MSIAdminViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Definitions

        public System.Windows.Window Window { get; internal set; }

        #region Radio_Buttons

        /// <summary>
        /// The initial false values of these three fields complement the true initial values of
        /// _MultiPC, _UniqueLoginYes and _SettingsOnNetwork below, so the wizard starts in the
        /// multi-PC, unique-login, settings-on-network state.
        /// </summary>
        private bool _SinglePC;
        private bool _UniqueLoginNo;

        private bool _SettingsOnWindows;

        #endregion Radio_Buttons

        /// <summary>
        /// Root of the local Admin, Admin\Default and Users folders; CreateSetupIniFileForPC writes
        /// paths ending in "\User Management\..." under this root's parent, so both must keep the
        /// same folder name.
        /// </summary>
        private string ProgramDataSettingsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Jalnetro\\ReadAndWrite\\User Management";

        // NetworkSettingsPath as CreateNetworkFolders last left it, so that a retry does not add ReadAndWrite again.
        private string NetworkFoldersPath;

        #endregion Definitions

        /// <summary>
        /// All starting state comes from field initializers; OutputMSIPath defaults to the current
        /// user's Desktop.
        /// </summary>
        public MSIAdminViewModel()
        {
        }

        #region INotify

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; propName must match the property name
        /// exactly for WPF bindings to refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        #endregion INotify

        #region MSI

        /// <summary>
        /// Copies the template MSI next to the executable into OutputMSIPath under a fixed name,
        /// checks its ProductName, then rewrites ADMINPATH, USERPATH and THPRODUCTCODE in the
        /// Property table. Returns true only when every step succeeds. An exception after the copy
        /// ends in the generic error box with false.
        /// </summary>
        public bool CreateMSI()
        {
            string ProductName = string.Empty;

            // Generate msi file

            string _file = @"\DeployMultiUserSetup.msi";

            // _file already starts with a backslash, so this yields
            // "<StartupPath>\Setup\DeployMultiUserSetup.msi".
            string _path = Application.StartupPath + @"\Setup" + _file;

            try
            {
                string dest = System.IO.Path.Combine(OutputMSIPath, "ReadAndWriteConfig.msi");

                try
                {
                    // Overwrite is true, so each run replaces the output of an earlier run;
                    // Path.Combine with a single argument returns that argument unchanged.
                    System.IO.File.Copy(System.IO.Path.Combine(_path), System.IO.Path.Combine(dest), true);

                    Thread.Sleep(2000);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message, "Failed to copy the ReadAndWriteConfig.msi. Please ensure there is write access to the copy folder: \n" + OutputMSIPath);
                    return false;
                }

                // In Transact mode, changes are kept only after Commit; the using block disposes
                // the database on every exit, including the early return below.
                using (Microsoft.Deployment.WindowsInstaller.Database db = new Microsoft.Deployment.WindowsInstaller.Database(dest, DatabaseOpenMode.Transact))
                {
                    // Backticks quote column names in MSI SQL; the view selects only the Value
                    // column, so that column is field 1 of the fetched record.
                    Microsoft.Deployment.WindowsInstaller.View Prodview = db.OpenView("Select `Value` From Property WHERE `Property` ='ProductName'");

                    Prodview.Execute();

                    Record ProdRecord = Prodview.Fetch();

                    // A missing ProductName row leaves ProductName empty, and the check below then
                    // rejects the file as if it were the wrong product.
                    if (ProdRecord != null)
                    {
                        ProductName = ProdRecord.GetString("Value");
                    }

                    if (!ProductName.Equals("Read&Write Config"))
                    {
                        System.Windows.MessageBox.Show("You are not connected to Deploy MSI.", "Connection Error");
                        // Removes the rejected copy so that no unrelated MSI is left in the output
                        // folder.
                        System.IO.File.Delete(System.IO.Path.Combine(dest));
                        return false;
                    }

                    View modifyView = db.OpenView("Select `Value` From Property WHERE `Property` ='ADMINPATH'");

                    modifyView.Execute();

                    Record record = modifyView.Fetch();

                    // A null record from Fetch makes this line throw, and the outer catch turns
                    // that into the generic error message.
                    string temp = record.GetString("Value");

                    if (NetworkSettingsPath.Trim() != string.Empty)
                    {
                        // Replacing the whole string with the new value amounts to an assignment,
                        // e.g. "\\srv\share\ReadAndWrite" becomes
                        // "\\srv\share\ReadAndWrite\Admin".
                        temp = temp.Replace(temp, NetworkSettingsPath + "\\Admin");
                    }
                    else
                    {
                        temp = " ";
                    }

                    // Field 1 is the Value column, since the query selects only that column.
                    record.SetString(1, temp);

                    // Replace writes the edited record back into its Property row; the row is
                    // closed and committed before the next view is opened on the same database.
                    modifyView.Modify(ViewModifyMode.Replace, record);
                    modifyView.Close();
                    db.Commit();

                    modifyView = db.OpenView("Select `Value` From Property WHERE `Property` ='USERPATH'");

                    modifyView.Execute();

                    record = modifyView.Fetch();

                    temp = record.GetString("Value");

                    // USERPATH gets a network path only when settings live on the network; with
                    // SettingsOnWindows selected it becomes a single space even if a network path
                    // is set.
                    if (NetworkSettingsPath.Trim() != string.Empty && SettingsOnNetwork == true)
                    {
                        temp = temp.Replace(temp, NetworkSettingsPath + "\\Users");
                    }
                    else
                    {
                        temp = " ";
                    }

                    record.SetString(1, temp);

                    modifyView.Modify(ViewModifyMode.Replace, record);
                    modifyView.Close();
                    db.Commit();

                    modifyView = db.OpenView("Select `Value` From Property WHERE `Property` ='THPRODUCTCODE'");

                    modifyView.Execute();

                    record = modifyView.Fetch();

                    temp = record.GetString("Value");

                    // ProductCode is written as entered; the same value is later stored in the
                    // registry by AddProductCodeToReg.
                    temp = temp.Replace(temp, ProductCode);

                    record.SetString(1, temp);

                    modifyView.Modify(ViewModifyMode.Replace, record);
                    modifyView.Close();
                    db.Commit();
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Please ensure the path to the MSI is correct and you have rights to access it.", "Error During Connect");
                return false;
            }

            return true;
        }

        #endregion MSI

        #region Folders_and_Files

        /// <summary>
        /// Creates the ProgramData root and then its Admin, Admin\Default and Users subfolders,
        /// then copies the admin files into Admin. Returns false after showing a message when
        /// creation fails.
        /// </summary>
        public bool CreateProgramDataFolders()
        {
            try
            {
                if (!Directory.Exists(ProgramDataSettingsPath))
                {
                    try
                    {
                        Directory.CreateDirectory(ProgramDataSettingsPath);
                    }
                    catch (Exception e)
                    {
                        // The exception text is matched word for word against four English
                        // logon-failure phrasings; any other text, including localized messages,
                        // falls through to the last branch. Every branch returns false.
                        if (e.Message == "The username or password is incorrect.")
                        {
                            System.Windows.MessageBox.Show("Looks like we cannot access the folder at '" + ProgramDataSettingsPath + "'. Please check access and try again.");
                            return false;
                        }
                        else if (e.Message == "The user name or password is incorrect.")
                        {
                            System.Windows.MessageBox.Show("Looks like we cannot access the folder at '" + ProgramDataSettingsPath + "'. Please check access and try again.");
                            return false;
                        }
                        else if (e.Message == "Logon failure: unknown user name or bad password.")
                        {
                            System.Windows.MessageBox.Show("The network path was not found. Please check access and try again.");
                            return false;
                        }
                        else if (e.Message == "Logon failure: unknown username or bad password.")
                        {
                            System.Windows.MessageBox.Show("The network path was not found. Please check access and try again.");
                            return false;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(e.Message + " Please check access and try again.", "Error Trying to Create Folder");
                            return false;
                        }
                    }
                }

                // Checked again so that the subfolders are created only after the root has been
                // confirmed or created.
                if (Directory.Exists(ProgramDataSettingsPath))
                {
                    try
                    {
                        if (!Directory.Exists(ProgramDataSettingsPath + "\\Admin"))
                        {
                            Directory.CreateDirectory(ProgramDataSettingsPath + "\\Admin");
                        }
                        if (!Directory.Exists(ProgramDataSettingsPath + "\\Admin\\Default"))
                        {
                            Directory.CreateDirectory(ProgramDataSettingsPath + "\\Admin\\Default");
                        }
                        if (!Directory.Exists(ProgramDataSettingsPath + "\\Users"))
                        {
                            Directory.CreateDirectory(ProgramDataSettingsPath + "\\Users");
                        }

                        // CopyAdminFilesToFolder catches its own exceptions, so a failed copy
                        // never reaches the catch below and the method still returns true.
                        CopyAdminFilesToFolder(ProgramDataSettingsPath + "\\Admin\\");
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("Problem creating ProgramData folders.  Please check you have rights to read/write.");
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// _path is the folder that receives Setup.ini. The file is created with just an "[ADMIN]"
        /// header when absent, and then the two folder keys are written into that section. For
        /// example, _path "C:\ProgramData\...\ReadAndWrite" gives ADMINFOLDERPATH
        /// "...\ReadAndWrite\User Management\Admin", which is the folder CreateProgramDataFolders
        /// creates.
        /// </summary>
        public bool CreateSetupIniFileForPC(string _path)
        {
            IniFile myIni = new IniFile(_path + "\\Setup.ini");

            string p = _path + "\\Setup.ini";

            if (!File.Exists(p))
            {
                try
                {
                    // Throws if the folder does not exist, which ends in the message box and
                    // false.
                    System.IO.File.WriteAllText(p, "[ADMIN]");

                    Thread.Sleep(TimeSpan.FromSeconds(2));
                }
                catch
                {
                    System.Windows.MessageBox.Show("Problem creating the Setup.ini. Please check you have rights to read/write.");
                    return false;
                }
            }

            if (File.Exists(p))
            {
                try
                {
                    myIni.DeleteSection("ADMIN");
                    myIni.Write("ADMINFOLDERPATH", _path + "\\User Management\\Admin", "ADMIN");
                    myIni.Write("USERFOLDERPATH", _path + "\\User Management\\Users", "ADMIN");
                }
                catch
                {
                    System.Windows.MessageBox.Show("Problem writing to the Setup.ini file.  Please check you have rights to read/write.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Win32 API that writes one key into an INI file, creating the file and section when they
        /// are absent.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Writes USERPATH and ADMINPATH, built from NetworkSettingsPath, into an INI file. That
        /// file sits in the parent of the ReadAndWrite folder created here, not inside it. Only
        /// exceptions reach the message box.
        /// </summary>
        public void CreateProgramDataRedirect()
        {
            try
            {
                var _path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                if (!System.IO.Directory.Exists(_path + "\\Jalnetro\\ReadAndWrite"))
                {
                    System.IO.Directory.CreateDirectory(_path + "\\Jalnetro\\ReadAndWrite");
                }

                var p = _path + @"\Jalnetro\ReadAndWriteSetup.ini";

                // Write

                WritePrivateProfileString("ADMIN", "USERPATH", NetworkSettingsPath + "\\Users", p);
                WritePrivateProfileString("ADMIN", "ADMINPATH", NetworkSettingsPath + "\\Admin", p);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Turns the user's NetworkSettingsPath into the final share folder and creates Admin,
        /// Admin\Default and Users under it. It then checks write access and copies the admin
        /// files. Returns false with a message on any failure. Example: "Z:\Shared" becomes
        /// "Z:\Shared\ReadAndWrite"; if creating that folder fails and Z: is a mapped drive to
        /// "\\srv\share", the path becomes "\\srv\share\Shared\ReadAndWrite".
        /// </summary>
        public bool CreateNetworkFolders()
        {
            var _success = false;

            try
            {
                UserFolderAccessRights writable = null;

                // Create ReadAndWrite folder

                try
                {
                    // If the user edits NetworkSettingsPath between attempts, it no longer equals
                    // NetworkFoldersPath, so the suffix is appended to the new path.
                    if (NetworkSettingsPath != NetworkFoldersPath)
                    {
                        NetworkSettingsPath = System.IO.Path.Combine(NetworkSettingsPath, "ReadAndWrite");
                    }

                    if (!System.IO.Directory.Exists(NetworkSettingsPath))
                    {
                        System.IO.Directory.CreateDirectory(NetworkSettingsPath);
                    }
                }
                catch (Exception)
                {
                    // if failed to create folder then try to the Network drive

                    RegistryKey DriveInfo = Registry.CurrentUser.OpenSubKey("Network\\" + NetworkSettingsPath[0]);
                    try
                    {
                        if (DriveInfo != null)
                        {
                            // Mapped drives are recorded under HKCU\Network\<letter> with a
                            // RemotePath value; Remove(0, 2) drops "Z:" and keeps the leading
                            // backslash. When no such key exists, the path is left unchanged and
                            // the folder creation below fails into the outer catch.
                            NetworkSettingsPath = DriveInfo.GetValue("RemotePath").ToString() + NetworkSettingsPath.Remove(0, 2);
                        }
                    }
                    finally
                    {
                        if (DriveInfo != null) DriveInfo.Dispose();
                    }
                }

                // Stores the path after any suffix or remapping, so the guard above recognises it
                // on the next call.
                NetworkFoldersPath = NetworkSettingsPath;

                // Create Admin folder

                if (!System.IO.Directory.Exists(NetworkSettingsPath + "\\Admin"))
                {
                    System.IO.Directory.CreateDirectory(NetworkSettingsPath + "\\Admin");
                }

                // Create Default folder

                if (!System.IO.Directory.Exists(NetworkSettingsPath + "\\Admin\\Default"))
                {
                    System.IO.Directory.CreateDirectory(NetworkSettingsPath + "\\Admin\\Default");
                }

                // Create Users folder

                if (!System.IO.Directory.Exists(NetworkSettingsPath + "\\Users"))
                {
                    System.IO.Directory.CreateDirectory(NetworkSettingsPath + "\\Users");
                }

                // Success requires both that the folder exists and that canWrite reports write
                // access; admin files are copied only in that case.
                writable = new UserFolderAccessRights(NetworkSettingsPath, false);

                // Check ACCESS
                if (!System.IO.Directory.Exists(NetworkSettingsPath) || !writable.canWrite())
                {
                    _success = false;
                    System.Windows.MessageBox.Show("Access denied to :\n\"" + NetworkSettingsPath + "\n Please ensure that this folder has read/write permissions.", "Read&Write Multi-User Setup");
                }
                else
                {
                    CopyAdminFilesToFolder(NetworkSettingsPath + "\\Admin\\");

                    _success = true;
                }
            }
            catch (Exception)
            {
                _success = false;
                // Any exception from creating the subfolders or from the access check lands here,
                // and the message names the two folders the flow expects.
                System.Windows.MessageBox.Show("Please ensure these folders are created on your network:\n\"" + NetworkSettingsPath + "\\Admin\" \n\"" + NetworkSettingsPath + "\\Users\"", "Read&Write Multi-User Setup");
            }

            return _success;
        }

        /// <summary>
        /// Reads the install folder from HKLM (the WOW6432Node branch on 64-bit Windows) and picks
        /// a locale. It copies the top-level files of Locale\&lt;locale&gt;\LocalAdmin into
        /// _networkPath and those of LocalAdmin\Default into its Default subfolder, overwriting
        /// existing files. It then grants read access on every file under _networkPath.
        /// _networkPath must end with a backslash, because file names are appended directly. All
        /// errors are swallowed, so callers cannot see a failed copy.
        /// </summary>
        private void CopyAdminFilesToFolder(string _networkPath)
        {
            var hklm = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                Object installPath = null;

                if (Environment.Is64BitOperatingSystem == true)
                {
                    // If this key is missing, OpenSubKey returns null and GetValue throws; the
                    // empty catch absorbs that and nothing is copied.
                    hklm = hklm.OpenSubKey(@"Software\WOW6432Node\Jalnetro\Read&Write 12", true);

                    installPath = hklm.GetValue("InstallationPath");
                }
                else
                {
                    hklm = hklm.OpenSubKey(@"Software\Jalnetro\Read&Write 12", true);

                    installPath = hklm.GetValue("InstallationPath");
                }

                if (installPath != null)
                {
                    string locale = GetLocaleFromInstallPath(installPath.ToString());

                    // Copy LocalAdmin Files
                    string source = installPath.ToString() + @"\Locale\" + locale + @"\LocalAdmin\";

                    // Only the install folder is tested; a missing LocalAdmin source makes
                    // GetFiles throw, which also ends in the empty catch.
                    if (Directory.Exists(installPath.ToString()))
                    {
                        // ROOT
                        foreach (var file in System.IO.Directory.GetFiles(source, "*.*", System.IO.SearchOption.TopDirectoryOnly))
                        {
                            string _file = System.IO.Path.GetFileName(file);

                            System.IO.File.Copy(file, _networkPath + _file, true);
                        }

                        // DEFAULT
                        source = installPath.ToString() + @"\Locale\" + locale + @"\LocalAdmin\Default";

                        foreach (var file in System.IO.Directory.GetFiles(source, "*.*", System.IO.SearchOption.TopDirectoryOnly))
                        {
                            string _file = System.IO.Path.GetFileName(file);

                            // With _networkPath ending in a backslash, the result contains a
                            // doubled separator, e.g. "...\Admin\\Default\a.xml", which Windows
                            // path handling treats as a single one.
                            System.IO.File.Copy(file, _networkPath + @"\Default\" + _file, true);
                        }

                        // AllDirectories includes the files just copied into Default; only files
                        // are passed on, not folders.
                        foreach (string path in System.IO.Directory.GetFiles(_networkPath, "*.*", System.IO.SearchOption.AllDirectories))
                        {
                            GrantAccess(path);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // hklm has been reassigned to the opened subkey, so this closes that subkey; when
                // OpenSubKey returned null, the check skips the call.
                if (hklm != null) hklm.Close();
            }
        }

        /// <summary>
        /// Adds an Allow rule giving Read to the Everyone (World) SID, with object and container
        /// inheritance limited by NoPropagateInherit, and writes the ACL back. An exception here
        /// ends the caller's loop, so later files keep their existing ACLs.
        /// </summary>
        private void GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                             FileSystemRights.Read,
                                                             InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                             PropagationFlags.NoPropagateInherit,
                                                             AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// Probes for marker files in the fixed order UK, US, CA, AU and returns the first found.
        /// The name is appended directly, so _installPath needs a trailing separator; "C:\App\"
        /// probes "C:\App\UK.dat", while "C:\App" would probe "C:\AppUK.dat".
        /// </summary>
        private string GetLocaleFromInstallPath(string _installPath)
        {
            // Returned when none of the four marker files exists.
            var _locale = "UK";

            if (File.Exists(_installPath + "UK.dat"))
            {
                return "UK";
            }
            
            if (File.Exists(_installPath + "US.dat"))
            {
                return "US";
            }
            
            if (File.Exists(_installPath + "CA.dat"))
            {
                return "CA";
            }
            
            if (File.Exists(_installPath + "AU.dat"))
            {
                return "AU";
            }

            return _locale;
        }

        /// <summary>
        /// Uses NetworkSettingsPath as it stands, so it lacks the ReadAndWrite suffix unless
        /// CreateNetworkFolders has already run. Errors are shown but not returned to the caller.
        /// </summary>
        public void CreateSettingsInRoamingProfile()
        {
            // Create settings folders in User's roaming folder

            try
            {
                if (!System.IO.Directory.Exists(NetworkSettingsPath + "\\Admin"))
                {
                    System.IO.Directory.CreateDirectory(NetworkSettingsPath + "\\Admin");
                }

                if (!System.IO.Directory.Exists(NetworkSettingsPath + "\\Users"))
                {
                    System.IO.Directory.CreateDirectory(NetworkSettingsPath + "\\Users");
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        #endregion Folders_and_Files

        #region Registry_functions

        /// <summary>
        /// Stores ProductCode as a string value under the vendor key in HKLM, using the WOW6432Node
        /// branch on 64-bit Windows. When the key is missing, it is created under Software and
        /// reopened; if the reopen still yields null, nothing is written and the method returns
        /// true. Any exception, for example from lacking rights to open HKLM for writing, shows a
        /// message and returns false.
        /// </summary>
        public bool AddProductCodeToReg()
        {
            try
            {
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;

                if (Environment.Is64BitOperatingSystem == true)
                {
                    hklm = hklm.OpenSubKey(@"SOFTWARE\WOW6432Node\Jalnetro\Read&Write", true);

                    if (hklm != null)
                    {
                        hklm.SetValue("ProductCode", ProductCode, RegistryValueKind.String);

                        hklm.Close();
                    }
                    else
                    {
                        hklm = Microsoft.Win32.Registry.LocalMachine;
                        hklm = hklm.OpenSubKey(@"Software", true);
                        // CreateSubKey creates both key levels if they are missing.
                        hklm.CreateSubKey(@"Jalnetro\Read&Write");

                        hklm.Close();

                        hklm = null;
                        hklm = Microsoft.Win32.Registry.LocalMachine;

                        hklm = hklm.OpenSubKey(@"SOFTWARE\WOW6432Node\Jalnetro\Read&Write", true);

                        if (hklm != null)
                        {
                            hklm.SetValue("ProductCode", ProductCode, RegistryValueKind.String);

                            hklm.Close();
                        }
                    }
                }
                else
                {
                    hklm = hklm.OpenSubKey(@"SOFTWARE\Jalnetro\Read&Write", true);

                    if (hklm != null)
                    {
                        hklm.SetValue("ProductCode", ProductCode, RegistryValueKind.String);

                        hklm.Close();
                    }
                    else
                    {
                        hklm = Microsoft.Win32.Registry.LocalMachine;
                        hklm = hklm.OpenSubKey(@"Software", true);
                        hklm.CreateSubKey(@"Jalnetro\Read&Write");

                        hklm.Close();

                        hklm = null;
                        hklm = Microsoft.Win32.Registry.LocalMachine;

                        hklm = hklm.OpenSubKey(@"SOFTWARE\Jalnetro\Read&Write", true);

                        if (hklm != null)
                        {
                            hklm.SetValue("ProductCode", ProductCode, RegistryValueKind.String);

                            hklm.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Failed to create Product Code in registry, please check access rights.");

                return false;
            }

            return true;
        }

        #endregion Registry_functions

        #region Setup_For_PC_In_Unique_Login

        /// <summary>
        /// The folder, INI and file steps run only when unique login is turned off; the product
        /// code is registered in either case. Each step stops the sequence with false as soon as it
        /// fails.
        /// </summary>
        public bool SetupForSinglePC()
        {
            #region UniqueLoginNo

            if (UniqueLoginYes == false)
            {
                // Create User Management folders
                if (CreateProgramDataFolders() == false)
                {
                    return false;
                }

                // Create Setup.ini file in User Management folder

                if (CreateSetupIniFileForPC(System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Jalnetro\\ReadAndWrite")) == false)
                {
                    return false;
                }

                // CreateProgramDataFolders has already copied these files, so this repeats the
                // copy and overwrites the same targets.
                CopyAdminFilesToFolder(ProgramDataSettingsPath + "\\Admin\\");
            }

            #endregion UniqueLoginNo

            if (AddProductCodeToReg() == false)
            {
                return false;
            }

            return true;
        }

        #endregion Setup_For_PC_In_Unique_Login

        #region Setup_For_PC_In_Network_And_MSI

        /// <summary>
        /// CreateNetworkFolders must run before CreateMSI, because it fixes the final
        /// NetworkSettingsPath that CreateMSI writes into ADMINPATH and USERPATH. With settings on
        /// Windows, the path is used as entered for ADMINPATH and USERPATH is blanked.
        /// </summary>
        public bool SetupForPCNetwork()
        {
            // Create Network Folders
            if (SettingsOnNetwork == true)
            {
                if (CreateNetworkFolders() == false)
                {
                    return false;
                }
            }

            return CreateMSI();
        }

        #endregion Setup_For_PC_In_Network_And_MSI

        #region STATE_FUNCTIONS

        #region SinglePC

        /// <summary>
        /// Setting true, for example, stores true, forces _MultiPC to false and raises events for
        /// both names; assigning the current value raises nothing.
        /// </summary>
        public bool SinglePC
        {
            get
            {
                return this._SinglePC;
            }
            set
            {
                if (_SinglePC != value)
                {
                    _SinglePC = value;
                    this.NotifyPropertyChanged("SinglePC");
                    _MultiPC = !(value);
                    this.NotifyPropertyChanged("MultiPC");
                }
            }
        }

        #endregion SinglePC

        #region MultiPC

        private bool _MultiPC = true;

        /// <summary>
        /// Mirror of SinglePC, with the same direct backing-field write for the opposite value.
        /// </summary>
        public bool MultiPC
        {
            get
            {
                return this._MultiPC;
            }
            set
            {
                if (_MultiPC != value)
                {
                    _MultiPC = value;
                    this.NotifyPropertyChanged("MultiPC");
                    _SinglePC = !(value);
                    this.NotifyPropertyChanged("SinglePC");
                }
            }
        }

        #endregion MultiPC

        #region UniqueLogin

        private bool _UniqueLoginYes = true;

        /// <summary>
        /// When true, SetupForSinglePC skips the ProgramData folders and Setup.ini and only
        /// registers the product code.
        /// </summary>
        public bool UniqueLoginYes
        {
            get
            {
                return this._UniqueLoginYes;
            }
            set
            {
                if (_UniqueLoginYes != value)
                {
                    _UniqueLoginYes = value;
                    this.NotifyPropertyChanged("UniqueLoginYes");
                    _UniqueLoginNo = !(value);
                    this.NotifyPropertyChanged("UniqueLoginNo");
                }
            }
        }

        #endregion UniqueLogin

        #region UniqueLogin

        /// <summary>
        /// Complement of UniqueLoginYes, kept in step the same way.
        /// </summary>
        public bool UniqueLoginNo
        {
            get
            {
                return this._UniqueLoginNo;
            }
            set
            {
                if (_UniqueLoginNo != value)
                {
                    _UniqueLoginNo = value;
                    this.NotifyPropertyChanged("UniqueLoginNo");
                    _UniqueLoginYes = !(value);
                    this.NotifyPropertyChanged("UniqueLoginYes");
                }
            }
        }

        #endregion UniqueLogin

        #region Settings_Location

        /// <summary>
        /// The default true means SetupForPCNetwork creates network folders and CreateMSI fills
        /// USERPATH unless the user chooses Windows.
        /// </summary>
        private bool _SettingsOnNetwork = true;

        public bool SettingsOnNetwork
        {
            get
            {
                return this._SettingsOnNetwork;
            }
            set
            {
                if (_SettingsOnNetwork != value)
                {
                    _SettingsOnNetwork = value;
                    this.NotifyPropertyChanged("SettingsOnNetwork");
                    _SettingsOnWindows = !(value);
                    this.NotifyPropertyChanged("SettingsOnWindows");
                }
            }
        }

        /// <summary>
        /// Complement of SettingsOnNetwork; none of the setup methods reads it, since they all test
        /// SettingsOnNetwork.
        /// </summary>
        public bool SettingsOnWindows
        {
            get
            {
                return this._SettingsOnWindows;
            }
            set
            {
                if (_SettingsOnWindows != value)
                {
                    _SettingsOnWindows = value;
                    this.NotifyPropertyChanged("SettingsOnWindows");
                    _SettingsOnNetwork = !(value);
                    this.NotifyPropertyChanged("SettingsOnNetwork");
                }
            }
        }

        #endregion Settings_Location

        #region Finish

        private string _FinishedMessage = string.Empty;

        public string FinishedMessage
        {
            get
            {
                return this._FinishedMessage;
            }
            set
            {
                if (_FinishedMessage != value)
                {
                    _FinishedMessage = value;
                    this.NotifyPropertyChanged("FinishedMessage");
                }
            }
        }

        #endregion Finish

        #region ProductCode

        private string _ProductCode = string.Empty;

        /// <summary>
        /// Written into the MSI's THPRODUCTCODE property and into the registry value ProductCode.
        /// </summary>
        public string ProductCode
        {
            get
            {
                return this._ProductCode;
            }
            set
            {
                if (_ProductCode != value)
                {
                    _ProductCode = value;
                    this.NotifyPropertyChanged("ProductCode");
                }
            }
        }

        #endregion ProductCode

        #region NetworkSettingsPath

        private string _NetworkSettingsPath = string.Empty;

        /// <summary>
        /// Entered by the user but rewritten by CreateNetworkFolders; because the setter raises a
        /// change event, a bound field shows the final path.
        /// </summary>
        public string NetworkSettingsPath
        {
            get
            {
                return this._NetworkSettingsPath;
            }
            set
            {
                if (_NetworkSettingsPath != value)
                {
                    _NetworkSettingsPath = value;
                    this.NotifyPropertyChanged("NetworkSettingsPath");
                }
            }
        }

        #endregion NetworkSettingsPath

        #region OutputMSIPath

        /// <summary>
        /// CreateMSI writes a fixed file name into this folder, overwriting any earlier output
        /// there.
        /// </summary>
        private string _OutputMSIPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        public string OutputMSIPath
        {
            get
            {
                return this._OutputMSIPath;
            }
            set
            {
                if (_OutputMSIPath != value)
                {
                    _OutputMSIPath = value;
                    this.NotifyPropertyChanged("OutputMSIPath");
                }
            }
        }

        #endregion OutputMSIPath

        #endregion STATE_FUNCTIONS

        #region HelperClass

        /// <summary>
        /// ICommand wrapper around delegates. With no predicate, CanExecute is always true.
        /// CanExecuteChanged fires only when RaiseCanExecuteChanged is called, so code that changes
        /// the predicate's inputs must call it for bound controls to re-query.
        /// </summary>
        public class DelegateCommand : ICommand
        {
            private readonly Action<object> _execute;
            private readonly Predicate<object> _canExecute;

            public DelegateCommand(Action<object> execute)
                : this(execute, null)
            {
            }

            public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public bool CanExecute(object parameter)
            {
                return _canExecute == null || _canExecute(parameter);
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                _execute(parameter);
            }

            public void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #endregion HelperClass
    }
}
