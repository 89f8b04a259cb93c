namespace WebServiceSetup
{
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using Microsoft.Web.Administration;
using System.Xml;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using VALTEZATaskDialog;
using UnsafeDelegates;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        
        #line 29 "MainWindow.xaml"
        internal System.Windows.Controls.GroupBox groupBox2;
        
        #line default
        #line hidden
        
        #line 36 "MainWindow.xaml"
        internal System.Windows.Controls.TextBox InstallFolderBox;
        
        #line default
        #line hidden
        
        #line 43 "MainWindow.xaml"
        internal System.Windows.Controls.Button BrowseFolderButton;
        
        #line default
        #line hidden
        
        #line 75 "MainWindow.xaml"
        internal System.Windows.Controls.GroupBox groupBox1;
        
        #line default
        #line hidden
        
        #line 85 "MainWindow.xaml"
        internal System.Windows.Controls.RadioButton standardIisConfigurationRadioButton;
        
        #line default
        #line hidden
        
        #line 92 "MainWindow.xaml"
        internal System.Windows.Controls.RadioButton otherIisConfigRadioButton;
        
        #line default
        #line hidden
        
        #line 99 "MainWindow.xaml"
        internal System.Windows.Controls.Button iisManagerButton;
        
        #line default
        #line hidden
        
        #line 112 "MainWindow.xaml"
        internal System.Windows.Controls.TextBox applicationNameBox;
        
        #line default
        #line hidden
        
        #line 120 "MainWindow.xaml"
        internal System.Windows.Controls.Label label4;
        
        #line default
        #line hidden
        
        #line 148 "MainWindow.xaml"
        internal System.Windows.Controls.GroupBox groupBox5;
        
        #line default
        #line hidden
        
        #line 155 "MainWindow.xaml"
        internal System.Windows.Controls.CheckBox activateFileTransferCheckBox;
        
        #line default
        #line hidden
        
        #line 172 "MainWindow.xaml"
        internal System.Windows.Controls.GroupBox groupBox3;
        
        #line default
        #line hidden
        
        #line 182 "MainWindow.xaml"
        internal System.Windows.Controls.ComboBox wtsComboBox;
        
        #line default
        #line hidden
        
        #line 194 "MainWindow.xaml"
        internal System.Windows.Controls.Grid externalWtsGrid;
        
        #line default
        #line hidden
        
        #line 205 "MainWindow.xaml"
        internal System.Windows.Controls.TextBox WtsHostBox;
        
        #line default
        #line hidden
        
        #line 213 "MainWindow.xaml"
        internal System.Windows.Controls.TextBox WtsPortBox;
        
        #line default
        #line hidden
        
        #line 221 "MainWindow.xaml"
        internal System.Windows.Controls.Label label1;
        
        #line default
        #line hidden
        
        #line 228 "MainWindow.xaml"
        internal System.Windows.Controls.Label label3;
        
        #line default
        #line hidden
        
        #line 236 "MainWindow.xaml"
        internal System.Windows.Controls.Label label2;
        
        #line default
        #line hidden
        
        #line 244 "MainWindow.xaml"
        internal System.Windows.Controls.Label label6;
        
        #line default
        #line hidden
        
        #line 266 "MainWindow.xaml"
        internal System.Windows.Controls.GroupBox groupBox4;
        
        #line default
        #line hidden
        
        #line 278 "MainWindow.xaml"
        internal System.Windows.Controls.TextBox accessToLogBox;
        
        #line default
        #line hidden
        
        #line 293 "MainWindow.xaml"
        internal System.Windows.Controls.Label label7;
        
        #line default
        #line hidden
        
        #line 314 "MainWindow.xaml"
        internal System.Windows.Controls.Button CancelButton;
        
        #line default
        #line hidden
        
        #line 321 "MainWindow.xaml"
        internal System.Windows.Controls.Button InstallButton;
        
        #line default
        #line hidden
        
        #line 333 "MainWindow.xaml"
        internal System.Windows.Controls.Button HelpButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        public MainWindow()
        {
            this.InitializeComponent();
        }

        static int windowCount;
        int IisVersion;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            standardIisConfigurationRadioButton.IsChecked = true;

            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services"))
            {
                foreach (string subKeyName in registryKey.GetSubKeyNames())
                {
                    using (var subKey = registryKey.OpenSubKey(subKeyName + "\\Parameters"))
                    {
                        if (subKey != null)
                        {
                            object isWebService = subKey.GetValue("WebService");
                            if (isWebService != null && (int)isWebService == 1)
                            {
                                object port = subKey.GetValue("WtssPortNumber");
                                if (port != null)
                                    wtsComboBox.Items.Add(subKeyName + " - port " + port.ToString());
                            }
                        }
                    }

                
                }
            }
            wtsComboBox.Items.Add("Extern WTS");
            wtsComboBox.SelectedIndex = 0;

            {
                string webConfig = Path.Combine(InstallFolderBox.Text, "Web.config");
                if (File.Exists(webConfig))
                    GetSettings(webConfig);
                else
                    accessToLogBox.Text += "\r\n" + Environment.MachineName.ToLower();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            object net4FullInstalled = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", null);
            if (net4FullInstalled == null || (int)net4FullInstalled != 1)
            {
                TaskDialog.ShowError("Fullständiga .NET 4 Framework är inte installerat.",
                                     @"Endast klientversionen av .NET 4 är installerad. Installera <A HREF=""http://localhost"">fullständiga .NET 4</A> från Microsoft Download Center.", 
                                     "", "Installation av Pyramid webbtjänst", ""
                                     ,
                                     (hwnd, msg, wParam, lParam, lpRefData) =>
                                        {
                                            if (msg == (uint)TaskDialog.TaskDialogNativeMethods.TASKDIALOGMSG.TDN_HYPERLINK_CLICKED)
                                                System.Diagnostics.Process.Start(@"http://www.microsoft.com/downloads/sv-se/details.aspx?FamilyID=9cfb2d51-5ff4-4491-b0e5-b386f32c0992");
                                            return 0;
                                        });
                Close();
            }
            else
            {
                object iisMajorVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\InetStp", "MajorVersion", null);
                if (iisMajorVersion == null)
                {
                    TaskDialog.ShowError("IIS är inte installerad.",
                                         "Installera \"Internet Information Services\" från <A HREF=\"OptionalFeatures\">Aktivera eller inaktivera Windows-funktioner</A> i kontrollpanelen.", "", 
                                         "Installation av Pyramid webbtjänst", ""
                                         , (hwnd, msg, wParam, lParam, lpRefData) =>
                                        {
                                            if (msg == (uint)TaskDialog.TaskDialogNativeMethods.TASKDIALOGMSG.TDN_HYPERLINK_CLICKED)
                                                System.Diagnostics.Process.Start("OptionalFeatures");
                                            return 0;
                                        });
                    Close();
                }
                else
                {
                    IisVersion = (int)iisMajorVersion;
                    if (IisVersion < 7)
                    {
                        TaskDialog.ShowError("Datorns IIS-version stöds inte.",
                                             "IIS är version " + IisVersion + ". Endast version 7 eller senare stöds av denna modul. För IIS 5 och 6 ska istället pbsws.dll användas.", "", "Installation av Pyramid webbtjänst","", null);
                        Close();
                    }

                }
            }
        }

        private void browseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    InstallFolderBox.Text = dlg.SelectedPath;

                    string webConfig = Path.Combine(InstallFolderBox.Text, "Web.config");
                    if (File.Exists(webConfig))
                        GetSettings(webConfig);

                }
            }        
        }

        [DllImport("user32.dll")]
        static extern int EnumChildWindows(IntPtr hWndParent, WindowEnumDelegate lpEnumFunc, int lParam);
        delegate bool WindowEnumDelegate(IntPtr hWnd, int lParam);

        private void otherIisConfigRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            iisManagerButton.IsEnabled = true;
        }

        private void otherIisConfigRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            iisManagerButton.IsEnabled = false;
        }

        private void iisManagerButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("inetmgr");
        }

        private void wtsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            externalWtsGrid.Visibility = (string)wtsComboBox.SelectedItem == "Extern WTS" ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            TaskDialog.Show("Information", 
@"Installation sker till vald installationsmapp.

Välj aktuell WTS i rullgardinslistan under WTS-koppling. Lämplig WTS måste på förhand ha installerats i webservice-läge. Finns WTS:n på en annan dator, välj 'Extern WTS' och fyll i datornamn och portnummer.

Filhämtning måste aktiveras om faktura-pdf:er eller andra filer ska kunna hämtas från WTS.

Tillgång till anropsloggen ges normalt sett endast åt anrop från samma dator. Ska andra dator ges tillgång till loggen så fyll i dessa adresser.", "Installation av Pyramid webbtjänst", "");
        }

        private void cancelButton_click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            string installFolder = InstallFolderBox.Text;
            if (standardIisConfigurationRadioButton.IsChecked.Value && string.IsNullOrWhiteSpace(applicationNameBox.Text))
            {
                TaskDialog.ShowError("Inget programnamn angivet.", "Ange programnamnet som webbtjänsten ska installeras under.", "", "Installation av Pyramid webbtjänst", "", null);
                return;
            }
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                //Registrera händelseloggen
                if (!System.Diagnostics.EventLog.SourceExists("Pyramid"))
                    System.Diagnostics.EventLog.CreateEventSource("Pyramid", "Application");

                bool iisAspNetRegIisRequired = false;
                using (ServerManager serverManager = new ServerManager())
                {
                    iisAspNetRegIisRequired = serverManager.ApplicationPools["ASP.NET v4.0"] == null;
                }
                if (iisAspNetRegIisRequired)
                {
                    using (System.Diagnostics.Process aspNetRegIis = new System.Diagnostics.Process())
                    {
                        aspNetRegIis.StartInfo.FileName = System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis");
                        aspNetRegIis.StartInfo.Arguments = "-iru";
                        aspNetRegIis.StartInfo.UseShellExecute = false;
                        aspNetRegIis.StartInfo.RedirectStandardOutput = true;
                        aspNetRegIis.StartInfo.RedirectStandardError = true;
                        aspNetRegIis.StartInfo.CreateNoWindow = true;
                        aspNetRegIis.Start();
                        var standardError = aspNetRegIis.StandardError.ReadToEndAsync();
                        string standardOutput = aspNetRegIis.StandardOutput.ReadToEnd();
                        aspNetRegIis.WaitForExit();
                        if (aspNetRegIis.ExitCode != 0)
                        {
                            TaskDialog.ShowError("Fel vid registrering av ASP.NET 4.",
                                aspNetRegIis.StartInfo.FileName + " " + aspNetRegIis.StartInfo.Arguments + "\nreturnerade felkod " + aspNetRegIis.ExitCode + ".",
                                standardOutput + "\n\n" + standardError.Result,
                                @"Installation av Pyramid Webbtjänst", "", null);
                            return;
                        }
                    }
                }

                if (standardIisConfigurationRadioButton.IsChecked.Value)
                {
                    using (var serverManager = new ServerManager())
                    {
                        if (serverManager.ApplicationPools["ASP.NET v4.0"].ManagedRuntimeVersion != "v4.0")
                        {
                            TaskDialog.ShowError("'ASP.NET v4.0'-poolen har fel .NET-version",
                                "Programpoolen 'ASP.NET v4.0' har fel .NET-version. Korrigera detta genom att i <A HREF=\"inetmgr\">IIS-hanteraren</A> ändra så att 'ASP.NET v4.0' är kopplad till .NET v4.0.",
                                "", "Installation av Pyramid webbtjänst", ""
                                , (hwnd, msg, wParam, lParam, lpRefData) =>
                                {
                                    if (msg == (uint)TaskDialog.TaskDialogNativeMethods.TASKDIALOGMSG.TDN_HYPERLINK_CLICKED)
                                        System.Diagnostics.Process.Start("inetmgr");
                                    return 0;
                                });
                            return;
                        }
                        if (serverManager.ApplicationPools["ASP.NET v4.0"].ManagedPipelineMode != ManagedPipelineMode.Integrated)
                        {
                            TaskDialog.ShowError("'ASP.NET v4.0'-poolen har fel förvaltat pipelineläge.",
                                "Programpoolen 'ASP.NET v4.0' har fel förvaltat pipelineläge. Korrigera detta genom att i <A HREF=\"inetmgr\">IIS-hanteraren</A> ändra så att 'ASP.NET v4.0' har pipelineläge Integrerad.",
                                "", "Installation av Pyramid webbtjänst", ""
                                , (hwnd, msg, wParam, lParam, lpRefData) =>
                                {
                                    if (msg == (uint)TaskDialog.TaskDialogNativeMethods.TASKDIALOGMSG.TDN_HYPERLINK_CLICKED)
                                        System.Diagnostics.Process.Start("inetmgr");
                                    return 0;
                                });
                            return;
                        }
                    }
                }

                //Kopiera filer
                string zipFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "WebService.zip");
                string appDataPath = System.IO.Path.Combine(installFolder, "App_Data");
                string webconfigFileName = System.IO.Path.Combine(installFolder, "web.config");

                {
                    if (!File.Exists(zipFile))
                    {
                        TaskDialog.ShowError("Installationsfilen " + System.IO.Path.GetFileName(zipFile) + " saknas.", zipFile, "", "Installation av Pyramid Webbtjänst", "", null);
                        return;
                    }
                    if (!Directory.Exists(installFolder))
                    {
                        Directory.CreateDirectory(installFolder);
                    }
                    bool zipError = false;
                    Type shellApp = Type.GetTypeFromProgID("Shell.Application", true);
                    dynamic sh = Activator.CreateInstance(shellApp);
                    dynamic zipPackage = null;
                    try
                    {
                        zipPackage = sh.NameSpace(zipFile);
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        TaskDialog.ShowError("Windows zip-hantering är skadad.", "Kopiera på egen hand filerna i '" + zipFile + "' till '" + installFolder + "' och klicka sedan på OK för att låta installationen fortsätta.", ex.Message+"\n\n"+TaskDialog.GetDescription(ex), "Installation av Pyramid Webbtjänst", "", null);
                        zipError = true;
                    }
                    if (!zipError)
                    {
                        dynamic destination = sh.NameSpace(installFolder);
                        windowCount = 0;
                        EnumChildWindows(System.IntPtr.Zero, (hWnd, lParam) =>
                        {
                            windowCount++;
                            return true;
                        }, 0);
                        int prevWindowCount = windowCount;

                        destination.CopyHere(zipPackage.Items(), 16);
                        var stopwatch = new System.Diagnostics.Stopwatch();
                        stopwatch.Start();

                        do
                        {
                            System.Threading.Thread.Sleep(100);
                            System.Windows.Forms.Application.DoEvents();
                            windowCount = 0;
                            EnumChildWindows(System.IntPtr.Zero, (hWnd, lParam) =>
                            {
                                windowCount++;
                                return true;
                            }, 0);
                            if (windowCount == prevWindowCount)
                            {
                                if (stopwatch.ElapsedMilliseconds >= 1000)
                                    break;
                            }
                        } while (stopwatch.ElapsedMilliseconds < 10000);

                        stopwatch.Stop();

                        if (windowCount != prevWindowCount)
                        {
                            MessageBox.Show(@"Klicka OK om filkopieringen är klar för att slutföra installationen.", @"Installation av Pyramid webbtjänst");
                        }
                    }
                }
                    if (!Directory.Exists(appDataPath))
                        Directory.CreateDirectory(appDataPath);


                {
                    System.IO.FileInfo webConfigInfo = new System.IO.FileInfo(webconfigFileName);
                    webConfigInfo.IsReadOnly = false;

                    XmlDocument webConfig = new XmlDocument();
                    webConfig.XmlResolver = null;
                    webConfig.Load(webconfigFileName);

                    XmlElement webConfigWtsHost = (XmlElement)webConfig.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='WtsHostNameOrAddress']/value");
                    XmlElement webConfigWtsPort = (XmlElement)webConfig.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='WtsPort']/value");
                    if ((string)wtsComboBox.SelectedItem == "Extern WTS")
                    {
                        webConfigWtsHost.InnerText = WtsHostBox.Text;
                        webConfigWtsPort.InnerText = WtsPortBox.Text;
                    }
                    else
                    {
                        webConfigWtsHost.InnerText = "localhost";
                        string s = (string)wtsComboBox.SelectedItem;
                        webConfigWtsPort.InnerText = s.Substring(s.LastIndexOf("port") + 5);
                    }
                    XmlElement webConfigfileTransfer = (XmlElement)webConfig.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='AllowFileTransfer']/value");
                    webConfigfileTransfer.InnerText = activateFileTransferCheckBox.IsChecked.Value.ToString();
                    XmlElement webConfigAccessToLog = (XmlElement)webConfig.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='AllowAccessToLog']/value");

                    StringCollection allowedAddresses = new StringCollection();
                    allowedAddresses.AddRange(accessToLogBox.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));

                    var settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;
                    using (var stringWriter = new StringWriter())
                    {
                        using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
                        {
                            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                            ns.Add("", "");
                            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(StringCollection));
                            serializer.Serialize(xmlWriter, allowedAddresses, ns);
                            xmlWriter.Flush();
                            webConfigAccessToLog.InnerXml = stringWriter.ToString();
                        }
                    }
                  
                    webConfig.Save(webconfigFileName);


                    if (standardIisConfigurationRadioButton.IsChecked.Value)
                    {
                        //Skapa IIS-application
                        using (var serverManager = new ServerManager())
                        {
                            Site site = serverManager.Sites[0];
                            Microsoft.Web.Administration.Application app = site.Applications["/" + applicationNameBox.Text];
                            if (app == null)
                            {
                                app = site.Applications.Add("/" + applicationNameBox.Text, installFolder);
                            }
                            else
                            {
                                app.VirtualDirectories["/"].PhysicalPath = installFolder;
                            }
                            app.ApplicationPoolName = "ASP.NET v4.0";
                            serverManager.CommitChanges();
                        }
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;

            }

            if (standardIisConfigurationRadioButton.IsChecked.Value)
            {
                if (TaskDialog.ShowWithCheckBox("Installationen utförd.",
                    "Webbtjänsten installerades under adressen http://localhost/" + applicationNameBox.Text, 
                    "Installation av Pyramid webbtjänst", "Öppna webbtjänsten i en webbläsare."))
                {
                    System.Diagnostics.Process.Start("http://localhost/" + applicationNameBox.Text);
                }
            }
            else
                TaskDialog.Show("Installationen utförd.", "", "Installation av Pyramid webbtjänst","");

            Close();
        }


        void GetSettings(string webConfig)
        {

            XmlDocument webConfigDoc = new XmlDocument();
            webConfigDoc.XmlResolver = null;
            webConfigDoc.Load(webConfig);

            XmlElement webConfigWtsHost = (XmlElement)webConfigDoc.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='WtsHostNameOrAddress']/value");
            XmlElement webConfigWtsPort = (XmlElement)webConfigDoc.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='WtsPort']/value");
            bool found = false;
            if (webConfigWtsHost.InnerText == "localhost")
                for (int n = 0; n < wtsComboBox.Items.Count - 1; n++)
                {
                    string s = (string)wtsComboBox.Items[n];
                    if (webConfigWtsPort.InnerText == s.Substring(s.LastIndexOf("port") + 5))
                    {
                        wtsComboBox.SelectedIndex = n;
                        found = true;
                        break;
                    }
                }

            if (!found)
            {
                wtsComboBox.SelectedItem = "Extern WTS";
                WtsHostBox.Text = webConfigWtsHost.InnerText;
                WtsPortBox.Text = webConfigWtsPort.InnerText;
            }
            XmlElement webConfigAccessToFileTransfer = (XmlElement)webConfigDoc.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='AllowFileTransfer']/value");
            activateFileTransferCheckBox.IsChecked = webConfigAccessToFileTransfer != null ? webConfigAccessToFileTransfer.InnerText.ToLower() == "true": false;

            XmlElement webConfigAccessToLog = (XmlElement)webConfigDoc.SelectSingleNode("/configuration/applicationSettings/Pyramid.Properties.Settings/setting[@name='AllowAccessToLog']/value");

                using (var stringReader = new StringReader(webConfigAccessToLog.InnerXml))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(StringCollection));
                    accessToLogBox.Text = "";
                    foreach(string s in (StringCollection)serializer.Deserialize(stringReader))
                    {
                        accessToLogBox.Text += s + "\r\n";
                    }
                }
        }
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/WebServiceSetup;component/mainwindow.xaml", System.UriKind.Relative);
            
            #line 1 "MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.ContentRendered += new System.EventHandler(this.Window_ContentRendered);
                this.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
                break;

            case 2:
                this.groupBox2 = ((System.Windows.Controls.GroupBox)(target));
                break;

            case 3:
                this.InstallFolderBox = ((System.Windows.Controls.TextBox)(target));
                break;

            case 4:
                this.BrowseFolderButton = ((System.Windows.Controls.Button)(target));
                
                #line 43 "MainWindow.xaml"
                this.BrowseFolderButton.Click += new System.Windows.RoutedEventHandler(this.browseFolderButton_Click);
                
                #line default
                #line hidden
                break;

            case 5:
                this.groupBox1 = ((System.Windows.Controls.GroupBox)(target));
                break;

            case 6:
                this.standardIisConfigurationRadioButton = ((System.Windows.Controls.RadioButton)(target));
                break;

            case 7:
                this.otherIisConfigRadioButton = ((System.Windows.Controls.RadioButton)(target));
                
                #line 92 "MainWindow.xaml"
                this.otherIisConfigRadioButton.Checked += new System.Windows.RoutedEventHandler(this.otherIisConfigRadioButton_Checked);
                
                #line default
                #line hidden
                
                #line 92 "MainWindow.xaml"
                this.otherIisConfigRadioButton.Unchecked += new System.Windows.RoutedEventHandler(this.otherIisConfigRadioButton_Unchecked);
                
                #line default
                #line hidden
                break;

            case 8:
                this.iisManagerButton = ((System.Windows.Controls.Button)(target));
                
                #line 99 "MainWindow.xaml"
                this.iisManagerButton.Click += new System.Windows.RoutedEventHandler(this.iisManagerButton_Click);
                
                #line default
                #line hidden
                break;

            case 9:
                this.applicationNameBox = ((System.Windows.Controls.TextBox)(target));
                break;

            case 10:
                this.label4 = ((System.Windows.Controls.Label)(target));
                break;

            case 11:
                this.groupBox5 = ((System.Windows.Controls.GroupBox)(target));
                break;

            case 12:
                this.activateFileTransferCheckBox = ((System.Windows.Controls.CheckBox)(target));
                break;

            case 13:
                this.groupBox3 = ((System.Windows.Controls.GroupBox)(target));
                break;

            case 14:
                this.wtsComboBox = ((System.Windows.Controls.ComboBox)(target));
                
                #line 182 "MainWindow.xaml"
                this.wtsComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.wtsComboBox_SelectionChanged);
                
                #line default
                #line hidden
                break;

            case 15:
                this.externalWtsGrid = ((System.Windows.Controls.Grid)(target));
                break;

            case 16:
                this.WtsHostBox = ((System.Windows.Controls.TextBox)(target));
                break;

            case 17:
                this.WtsPortBox = ((System.Windows.Controls.TextBox)(target));
                break;

            case 18:
                this.label1 = ((System.Windows.Controls.Label)(target));
                break;

            case 19:
                this.label3 = ((System.Windows.Controls.Label)(target));
                break;

            case 20:
                this.label2 = ((System.Windows.Controls.Label)(target));
                break;

            case 21:
                this.label6 = ((System.Windows.Controls.Label)(target));
                break;

            case 22:
                this.groupBox4 = ((System.Windows.Controls.GroupBox)(target));
                break;

            case 23:
                this.accessToLogBox = ((System.Windows.Controls.TextBox)(target));
                break;

            case 24:
                this.label7 = ((System.Windows.Controls.Label)(target));
                break;

            case 25:
                this.CancelButton = ((System.Windows.Controls.Button)(target));
                
                #line 314 "MainWindow.xaml"
                this.CancelButton.Click += new System.Windows.RoutedEventHandler(this.cancelButton_click);
                
                #line default
                #line hidden
                break;

            case 26:
                this.InstallButton = ((System.Windows.Controls.Button)(target));
                
                #line 321 "MainWindow.xaml"
                this.InstallButton.Click += new System.Windows.RoutedEventHandler(this.InstallButton_Click);
                
                #line default
                #line hidden
                break;

            case 27:
                this.HelpButton = ((System.Windows.Controls.Button)(target));
                
                #line 333 "MainWindow.xaml"
                this.HelpButton.Click += new System.Windows.RoutedEventHandler(this.HelpButton_Click);
                
                #line default
                #line hidden
                break;
            }
        }
    }
}
