/*
 * Installs Dashboard components from PimsXml packages, reached directly from a file, through a
 * details dialog, or after a download. Each public InstallFromFile overload first checks that its
 * caller carries the same public key token as this assembly. The three-argument overload then does
 * the work. It reads the install folder from the registry and parses the package. It asks before
 * overwriting a component already listed in the saved preferences, then writes each packaged file
 * under Downloaded Components or Images. When a file is locked or an overwrite is confirmed, it
 * stops the running bar window, writes the files and starts dbstart.exe again; it then records the
 * feature and its file dependencies in the preferences and either messages the running bar or
 * calls the component's own install hook.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaviLor.Dashboard.PimsxmlCreator;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Installer.Security;
using System.Reflection;
using System.Security.Cryptography;


namespace QuaviLor.Dashboard.Installer
{
    /// <summary>
    /// Summary description for ComponentInstall.
    /// </summary>
    [Serializable]
    public class ComponentInstall
    {

        /// <summary>
        /// Win32 SendMessage with the handle passed as an int; the message numbers 1024 and 1025
        /// used below are WM_USER and WM_USER+1, which are private messages whose meaning is set by
        /// the receiving window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(
            int _WindowHandler,     // HWND
            int _WM_USER,           // UINT
            int _data,              // WPARAM
            int _id                 // LPARAM
            );
        /// <summary>
        /// Returns 0 when no top-level window has the given title; callers convert the handle with
        /// Convert.ToInt32, which throws OverflowException for values above int.MaxValue.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern uint FindWindow(
            string ClassName, string WindowName);


        /// <summary>
        /// Every member is static, so an instance carries no state.
        /// </summary>
        public ComponentInstall()
        {

        }

        public static void InstallFromFile(string Filepath)
        {
            byte[] bThisAssemblyKey;
            byte[] bCallingAssemblyKey;

            // Comparing the two tokens as Base64 strings compares their bytes by content, since
            // two separate byte arrays would never be equal by reference.
            bThisAssemblyKey = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            bCallingAssemblyKey = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

            // A caller with no token is refused before any file or registry work is done.
            if(bCallingAssemblyKey==null)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            string strThisKey = Convert.ToBase64String(bThisAssemblyKey,0,bThisAssemblyKey.Length);
            string strCallingKey = Convert.ToBase64String(bCallingAssemblyKey,0,bCallingAssemblyKey.Length);

            if(strThisKey!=strCallingKey)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            // The forwarded call passes its own check because, seen from the inner overload, the
            // calling assembly is this one.
            InstallFromFile(Filepath,false,false);
        }

        public static void InstallFromFile(string Filepath, bool bIgnoreExists)
        {
            byte[] bThisAssemblyKey;
            byte[] bCallingAssemblyKey;

            bThisAssemblyKey = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            bCallingAssemblyKey = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

            if(bCallingAssemblyKey==null)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            string strThisKey = Convert.ToBase64String(bThisAssemblyKey,0,bThisAssemblyKey.Length);
            string strCallingKey = Convert.ToBase64String(bCallingAssemblyKey,0,bCallingAssemblyKey.Length);

            if(strThisKey!=strCallingKey)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            InstallFromFile(Filepath,bIgnoreExists,false);
        }

        public static void InstallFromFile(string Filepath, bool bIgnoreExists, bool bFirstRun)
        {
            byte[] bThisAssemblyKey;
            byte[] bCallingAssemblyKey;

            bThisAssemblyKey = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            bCallingAssemblyKey = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

            if(bCallingAssemblyKey==null)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            string strThisKey = Convert.ToBase64String(bThisAssemblyKey,0,bThisAssemblyKey.Length);
            string strCallingKey = Convert.ToBase64String(bCallingAssemblyKey,0,bCallingAssemblyKey.Length);

            if(strThisKey!=strCallingKey)
                throw new DashboardSecurityException("An assembly attempted to circumvent user interaction for a component installation",Assembly.GetCallingAssembly());

            // bReboot becomes true only when the user agrees to overwrite an installed component,
            // and it forces the running bar to be shut down before any file is written.
            bool bReboot=false;
            bool bIgnore=bIgnoreExists;
            
            // The handle is read once, here; a value of 0 later selects the direct-install path
            // instead of notifying the bar, even if the bar is restarted in between.
            uint lHandle = FindWindow(null, "Codename: Dashboard");
            // The Path value is the root under which the Downloaded Components and Images folders
            // and dbstart.exe are found.
            RegistryKey rKey = Registry.LocalMachine.OpenSubKey("Software\\IxveBex\\Dashboard");			
            string sPath = rKey.GetValue("Path").ToString();
            rKey.Close();

            Pimsxml p = new Pimsxml();
            try
            {
                // A package that fails to parse with InvalidOperationException is reported and the
                // method returns before any file or preference is touched.
                p.Deserialize(Filepath);
            }
            catch(System.InvalidOperationException)
            {
                MessageBox.Show("The file you are attempting to install does not appear to be a valid PimsXml file. Dashboard cannot install this file.","Invalid PimsXml file",MessageBoxButtons.OK,MessageBoxIcon.Information);
                return;
            }

            // An empty package only shows this message; the else branch is skipped, so the
            // preferences are neither loaded nor saved.
            if(p.NumberOfFiles<=0)
                MessageBox.Show("There are no files in that installation package. There is nothing to install.","Nothing to install",MessageBoxButtons.OK,MessageBoxIcon.Information);
                
            else
            {
                PrefsClass ComponentInfo = new PrefsClass();
                PrefsSerializer.Deserialize(ref ComponentInfo);

				int LocPin, LocNone, LocBot;
				// The code treats -1 as not found, so a match in any of the top, unpinned or
				// bottom groups counts as already installed.
				LocPin = ComponentInfo.igTopPin.FindComponent(p.MainFile);
				LocNone = ComponentInfo.igNonePin.FindComponent(p.MainFile);
				LocBot = ComponentInfo.igBottomPin.FindComponent(p.MainFile);

                // A caller passing bIgnoreExists=true skips this question and also skips the
                // forced restart, so locked files are then handled only by the IOException path.
                if(!bIgnore)
                {
                    bool bPinned = false;
                    if(LocNone!=-1)
                        bPinned = true;
                    if(LocPin!=-1)
                        bPinned = true;
                    if(LocBot!=-1)
                        bPinned = true;

                    if(bPinned == true)
                    {
                        DialogResult ButtonPressed;
                        ButtonPressed = MessageBox.Show("This component is already installed. You cannot install the same component twice through a Pimsxml link. Would you like to overwrite the existing component with this copy?","Cannot Install Multiple",MessageBoxButtons.YesNo,MessageBoxIcon.Information);
                        if(ButtonPressed ==DialogResult.Yes)
                        {
                            // Setting bIgnore also keeps the component from being added to the
                            // preferences a second time and, unless on first run, stops the 1024
                            // notification at the end.
                            bIgnore=true;
                            bReboot=true;
                        }
                        else
                            return;
                    }

                }

                bool bOverwrite = false;

                if(bReboot)
                {
                    // The running bar is found by its window: under Mono another process's name is
                    // its runtime's, so a search for "dbstart" finds only this installer.
                    if(lHandle!=0)
                    {
                        bOverwrite = true;
                        MessageBox.Show("The component you are attempting to install is currently in use. Dashboard must restart to install this component.","Restart Required", MessageBoxButtons.OK,MessageBoxIcon.Information);
                        SendMessage(Convert.ToInt32(lHandle), 1025,0,0);
                        // Polls every 100 ms until the window titled "Codename: Dashboard" is
                        // gone, so the files it holds are released before the copies begin; if the
                        // window never closes, this loop never ends.
                        while(FindWindow(null, "Codename: Dashboard")!=0)
                            System.Threading.Thread.Sleep(100);
                    }
                }

                // Files in the "Components" folder go to Downloaded Components and every other
                // folder maps to Images; for example, a file whose folder is "Skins" lands in
                // Images.
                for(int i=0;i<p.NumberOfFiles;i++)
                {
                    string FileFolder = p.GetFileFolder(i);
                    // Only the name is kept, so each file is written inside its install folder.
                    string FileName = Path.GetFileName(p.GetFileName(i));

                    if (FileFolder =="Components")
                    {
                        try
                        {
                            // An IOException is taken as the target being locked by the running
                            // bar: the bar is asked to close, the first dbstart process is
                            // awaited, and the save is retried once.
                            p.SaveFile(sPath + @"\Downloaded Components\" + FileName, i);
                        }
                        catch(System.IO.IOException)
                        {
                            bOverwrite = true;
                            MessageBox.Show("The component you are attempting to install is currently in use. Dashboard must restart to install this component.","Restart Required", MessageBoxButtons.OK,MessageBoxIcon.Information);
                            // The process list is taken before the close message is sent, so the
                            // wait targets the process that was running at that moment; with no
                            // match there is no wait.
                            Process[] dbstartProcesses = Process.GetProcessesByName("dbstart");
                            SendMessage(Convert.ToInt32(lHandle), 1025,0,0);
                            if(dbstartProcesses.Length>0)
                                dbstartProcesses[0].WaitForExit();
                            try
                            {
                                p.SaveFile(sPath + @"\Downloaded Components\" + FileName, i);
                            }
                            catch(System.IO.IOException)
                            {
                                MessageBox.Show("Dashboard could not install this component. One of the component's files appears to be in use.","Cannot Install", MessageBoxButtons.OK,MessageBoxIcon.Information);
                                // A second failure stops the install without saving preferences,
                                // and files already written by earlier loop passes stay in place.
                                return;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            p.SaveFile(sPath + @"\Images\" + FileName, i);
                        }
                        catch(System.IO.IOException)
                        {
                            bOverwrite = true;
                            MessageBox.Show("The component you are attempting to install is currently in use. Dashboard must restart to install this component.","Restart Required", MessageBoxButtons.OK,MessageBoxIcon.Information);
                            Process[] dbstartProcesses = Process.GetProcessesByName("dbstart");
                            SendMessage(Convert.ToInt32(lHandle), 1025,0,0);
                            if(dbstartProcesses.Length>0)
                                dbstartProcesses[0].WaitForExit();
                            try
                            {
                                p.SaveFile(sPath + @"\Images\" + FileName, i);
                            }
                            catch(System.IO.IOException)
                            {
                                MessageBox.Show("Dashboard could not install this component. One of the component's files appears to be in use.","Cannot Install", MessageBoxButtons.OK,MessageBoxIcon.Information);
                                return;
                            }
                        }
                    }
                }
                // bOverwrite is set whenever the bar was stopped, either by the forced restart or
                // by a locked file, so it is started again from the install folder.
                if(bOverwrite)
                {
                    Process restart = new Process();
                    restart.StartInfo = new ProcessStartInfo(sPath + "/dbstart.exe");
                    restart.Start();
                    // WaitForInputIdle blocks until the new dbstart process is ready for input.
                    restart.WaitForInputIdle();
                }

                // On first run the feature is always recorded; otherwise only when this is not an
                // overwrite or an ignored duplicate, so a reinstall adds no second entry.
                if(!bFirstRun)
                {
                    if(!bIgnore)
                    {
                        // Each packaged file is recorded as a dependency of MainFile, so the
                        // dependency list ties all of them to the component.
                        ComponentInfo.igNonePin.AddFeature(p.MainFile,100,"Dashboard Component");
                        for(int i=0;i<p.NumberOfFiles;i++)
                            ComponentInfo.dcDepends.AddDependency(p.GetFileName(i),p.MainFile);
                    }
                }
                else
                {
                    ComponentInfo.igNonePin.AddFeature(p.MainFile, 100, "Dashboard Component");
                    for(int i=0;i<p.NumberOfFiles;i++)
                        ComponentInfo.dcDepends.AddDependency(p.GetFileName(i),p.MainFile);
                }
            
                // Saved on every path that reaches here, including when nothing was added.
                PrefsSerializer.Serialize(ref ComponentInfo);

                int bNeedBoot;
                bNeedBoot = 0;
                // RestartRequired is passed on to the bar as the LPARAM of message 1024, where 1
                // means true.
                if(p.RestartRequired)
                    bNeedBoot = 1;

                if(lHandle==0)
                {
                    try
                    {
                        // With no bar window found at the start, the component's install hook is
                        // run here from its MainFile in Downloaded Components.
                        CompleteComponentInstall(sPath + @"\Downloaded Components\" + p.MainFile,sPath);
                    }
                    catch(System.Reflection.ReflectionTypeLoadException)
                    {
                            
                    }
                    // A ReflectionTypeLoadException from loading the component's types is
                    // swallowed, so this message is shown even when the hook never ran.
                    MessageBox.Show("Component installation is complete.","Install Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
                }
                else if(!bIgnore || bFirstRun)
                    // The running bar loads the last unpinned feature, so it is told only when one was added.
                    SendMessage(Convert.ToInt32(lHandle), 1024,ComponentInfo.igNonePin.ifFeature.Length-1, bNeedBoot);
            }
            
        }
        /// <summary>
        /// Loads the assembly and calls ComponentInstalled on a new instance of the first type
        /// whose interfaces include IComponentInterface, matched by full name; that type needs a
        /// public parameterless constructor, and the scan stops after the first call.
        /// </summary>
        static void CompleteComponentInstall(string strAssembly, string strDBPath)
        {
            Assembly asmDBComponentNew;

            asmDBComponentNew = Assembly.LoadFrom(strAssembly);
            Type[] typeArray = asmDBComponentNew.GetTypes();

            if(typeArray==null)
            {
                return;
            }
            foreach(Type type in typeArray)
            {
                Type[] interfaceArray = type.GetInterfaces();

                if(interfaceArray == null)
                {
                    continue;
                }

                foreach(Type interfaceType in interfaceArray)
                {
                    if(interfaceType.FullName=="QuaviLor.Dashboard.Components.IComponentInterface")
                    {
                        ((IComponentInterface)Activator.CreateInstance(type)).ComponentInstalled();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the package once to fill the details form, then, on OK, calls InstallFromFile,
        /// which parses it again; that caller check passes because the call comes from this
        /// assembly.
        /// </summary>
        public static void InstallFromFileWithDialog(string Filepath)
        {
            Pimsxml p = new Pimsxml();
            try
            {
                p.Deserialize(Filepath);
            }
            catch(System.InvalidOperationException)
            {
                MessageBox.Show("The file you are attempting to install does not appear to be a valid PimsXml file. Dashboard cannot install this file.","Invalid PimsXml file",MessageBoxButtons.OK,MessageBoxIcon.Information);
                return;
            }
            InstallComponentForm form = new InstallComponentForm();
            form.ComponentName=p.ComponentName;
            form.Publisher = p.Publisher;
            form.SupportURL = p.SupportURL;
            form.Description = p.Description;

            if(form.ShowDialog()==DialogResult.OK)
                InstallFromFile(Filepath);
        }

        /// <summary>
        /// OK from the first form downloads and then installs from newcomponent.pimsxml in the
        /// user's temp folder; Retry only saves the package to a file the user picks, without
        /// installing; any other result does nothing.
        /// </summary>
        public static void InstallFromInternet(string URL)
        {
            InternetInstallForm form = new InternetInstallForm();
            DialogResult d = form.ShowDialog();
            if(d==DialogResult.OK)
            {
                ComponentDownloadForm dl = new ComponentDownloadForm();
                dl.ComponentUrl = URL;
                if(dl.ShowDialog()==DialogResult.OK)
                    InstallFromFileWithDialog(Path.GetTempPath() + "newcomponent.pimsxml");
                else
                    MessageBox.Show("Dashboard could not download the component. Nothing was installed.","Download Failed",MessageBoxButtons.OK,MessageBoxIcon.Information);
            }
            else if(d==DialogResult.Retry)
            {
                // OverwritePrompt makes the dialog ask before an existing file is replaced.
                SaveFileDialog s = new SaveFileDialog();
                s.DefaultExt = ".pimsxml";
                s.Filter = "Component Install Packages|*.pimsxml";
                s.OverwritePrompt=true;
                s.Title = "Save Package";
                if(s.ShowDialog() == DialogResult.OK)
                {
                    ComponentDownloadForm dl = new ComponentDownloadForm();
                    dl.ComponentUrl = URL;
                    dl.Filename = s.FileName;
                    // The result of this download is not checked, and nothing is installed on this
                    // path.
                    dl.ShowDialog();
                }
                
            }
        }
    }
}
