/*
 * Hosts a vertical stack of plug-in dashboard components for one pin location. LoadApp reads the
 * saved prefs and loads each listed component assembly. It instantiates the types that implement
 * IComponentInterface, then themes, stacks and shows them at width 156; LoadSingleComponent adds
 * one more at run time. alComponents holds the stack in order. Each component's Tag, reset by
 * ReTagComponents, is the key that components pass back through the IMainForm methods to remove,
 * reorder, minimize or message one another, and prefs are re-saved after each change. Theming
 * needs currentTheme, set by the Load handler or ChangeTheme(string), and SizeUserControl keeps
 * Height equal to the summed component heights.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Timers;
using QuaviLor.Dashboard.Components;
using QuaviLor.Dashboard.Themer;
using QuaviLor.Dashboard.UI;
using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.PimsxmlCreator;

namespace QuaviLor.Dashboard
{
	/// <summary>
	/// Implements IMainForm, the callback surface that loaded components use to reach their host;
	/// most of its public members begin by passing the calling and executing assemblies to
	/// IMainFormCred.CheckCredentials.
	/// </summary>
	public class ComponentContainer : System.Windows.Forms.UserControl, QuaviLor.Dashboard.Components.IMainForm
	{
		public delegate void ComponentSetChangedHandler();
		public delegate void ScrollWheelHandler(int nDelta);
		/// <summary>
		/// Raised by SizeUserControl after every height recalculation, including the once-a-second
		/// timer tick, so subscribers see it even when the height did not change.
		/// </summary>
		public event ComponentSetChangedHandler ComponentSetChanged;
		/// <summary>
		/// Raised by ScrollWheelMoved to pass a component's wheel delta on to whoever subscribes to
		/// this container.
		/// </summary>
		public event ScrollWheelHandler ScrollWheel;
		/// <summary>
		/// Selects which prefs feature list is loaded and edited. "Top" and "Bottom" pick igTopPin
		/// and igBottomPin, and any other value falls to igNonePin in LoadComponents,
		/// ComponentDragged and the minimize and maximize handlers. The switches in the failure and
		/// removal paths act only on "Top", "Bottom" and "None".
		/// </summary>
		private string strPinLocation = "None";
		/// <summary>
		/// DLL names listed here are skipped at load without an entry in the returned list, but
		/// only after the file-exists check, so a missing ignored file is still reported as not
		/// found.
		/// </summary>
		private StringCollection slIgnoreComponents = new StringCollection();
		/// <summary>
		/// Receives the icon of each component type that carries ComponentIconAttribute during
		/// LoadComponents, so it must be set before LoadApp when such components are listed.
		/// </summary>
		private SplashScreen mainSplash;
		/// <summary>
		/// Built by CreateBackgroundImage; it stays null until the first Resize or a
		/// ChangeTheme(string) call, and the Paint handler swallows the failure while it is null.
		/// </summary>
		private Bitmap bmpBackground = null;
		/// <summary>
		/// Components in stack order, top first; every element is cast to IComponentInterface, and
		/// the order here drives both the Top coordinates and the feature order written to prefs by
		/// ComponentDragged.
		/// </summary>
		private ArrayList alComponents = new ArrayList();
		/// <summary>
		/// Theme copied onto components by GiveComponentTheme; null until ReadPrefsTheme (on Load)
		/// or ChangeTheme(string) assigns it.
		/// </summary>
		private ThemeClass currentTheme;
        private System.Timers.Timer removeTimer = new System.Timers.Timer();
        /// <summary>
        /// Ticks every second, as set in InitializeComponent, and recomputes the control height, so
        /// height changes a component makes without calling back are picked up within a second.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;
		public ThemeClass CurrentTheme { get{ return currentTheme; } }

		/// <summary>
		/// Must be set before LoadApp; components added later receive the current value, while
		/// components already loaded keep the value they were given.
		/// </summary>
		public string PinLocation { set { strPinLocation = value; } }
		public StringCollection IgnoredComponents { set { slIgnoreComponents = value; } }
		public SplashScreen MainSplash { set { mainSplash = value; } }

		public ComponentContainer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Double buffering together with AllPaintingInWmPaint and UserPaint makes the control
			// paint itself in one pass from the Paint handler, which draws the tiled background
			// bitmap.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ComponentContainer
            // 
            this.Name = "ComponentContainer";
            this.Resize += new System.EventHandler(this.ComponentContainer_Resize);
            this.Load += new System.EventHandler(this.ComponentContainer_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ComponentContainer_Paint);

		}
		#endregion

		/// <summary>
		/// Resolves each feature of the current pin list to an assembly path, loads it and
		/// instantiates every type that implements IComponentInterface, appending them to
		/// alComponents. A failure never stops the loop; each becomes an AssemblyIgnoreLoad entry
		/// in the returned list. Afterwards InitializeComponents themes, places and shows the new
		/// components, and Height is set from the bottom edge of the last one.
		/// </summary>
		private ArrayList LoadComponents()
		{
			ArrayList alIgnoreLoad = new ArrayList();

			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);

			InstalledFeature[] ifList;

			if (strPinLocation == "Top")
				ifList = myPrefs.igTopPin.ifFeature;
			else if (strPinLocation == "Bottom")
				ifList = myPrefs.igBottomPin.ifFeature;
			else
				ifList = myPrefs.igNonePin.ifFeature;

			// A pin list with no saved features returns an empty list without touching
			// alComponents or the control height.
			if (ifList == null)
				return alIgnoreLoad;

			for (int t = 0 ; t < ifList.Length ; t++)
			{
				string strPath = "";
				string strDulPath = "";

				// A .dll is loaded straight from the Downloaded Components folder and a .dul is
				// first turned into a binary path by DulComponents; any other extension leaves
				// strPath empty, which the File.Exists check below reports as not found.
				if (Path.GetExtension(ifList[t].DLLName) == ".dll")
					strPath = Application.StartupPath + "/Downloaded Components/" + ifList[t].DLLName;

				else if (Path.GetExtension(ifList[t].DLLName) == ".dul")
				{
					DulComponents dulComponents = new DulComponents();
					strDulPath = Application.StartupPath + "\\Downloaded Components\\" + ifList[t].DLLName;
					
					// A missing .dul keeps its own path, so the File.Exists check below records it
					// as not found.
					if (!File.Exists(strDulPath))
						strPath = strDulPath;
					
					else
					{
						strPath = dulComponents.GetComponentBinary(strDulPath);
						// An empty result from GetComponentBinary removes the feature from all
						// three pin lists and saves prefs at once; the empty path then also fails
						// File.Exists, so the file is also reported as not found.
						if (strPath == "")
						{
							myPrefs.igTopPin.RemoveFeature(ifList[t].DLLName);
							myPrefs.igNonePin.RemoveFeature(ifList[t].DLLName);
							myPrefs.igBottomPin.RemoveFeature(ifList[t].DLLName);
							PrefsSerializer.Serialize(ref myPrefs);
						}
					}
				}

				if (!File.Exists(strPath))
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad("System.IO.FileNotFoundException", "File Was Not Found", Path.GetFileName(ifList[t].DLLName), false));
					continue;
				}

				if (slIgnoreComponents.IndexOf(ifList[t].DLLName) != -1)
				{
					continue;
				}
				
				Assembly assembly;
				// Each caught loader exception becomes its own ignore entry naming only the file
				// name, not the full path; other exception types from LoadFrom are not caught
				// here.
				try{assembly = Assembly.LoadFrom(strPath);}
				catch (System.IO.FileLoadException fl)
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad("System.IO.FileLoadException", fl.Message, Path.GetFileName(ifList[t].DLLName), false));
					continue;
				}
				catch (System.ArgumentNullException an)
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad("System.ArgumentNullException", an.Message, Path.GetFileName(ifList[t].DLLName), false));
					continue;
				}
				catch (System.ArgumentException ae)
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad("System.ArgumentException", ae.Message, Path.GetFileName(ifList[t].DLLName), false));
					continue;
				}
				catch (System.BadImageFormatException bif)
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad("System.BadImageFormatException", bif.Message, Path.GetFileName(ifList[t].DLLName), false));
					continue;
				}

				Type[] myTypes;
				// ReflectionTypeLoadException means some types could not be loaded, and the whole
				// assembly is then skipped rather than using the types that did load.
				try{myTypes = assembly.GetTypes();}
				catch (System.Reflection.ReflectionTypeLoadException rtle)
				{
					alIgnoreLoad.Add(new AssemblyIgnoreLoad(rtle.GetType().FullName, rtle.Message, ifList[t].DLLName, true));
					continue;
				}
				if (myTypes == null)
				{
					continue;
				}
				// Every type implementing the interface is instantiated, so one assembly can add
				// several components; the break further down leaves only the interface loop of the
				// current type.
				foreach (Type myType in myTypes)
				{
					System.Type[] inters = myType.GetInterfaces();
					if (inters == null)
					{
						continue;
					}
					foreach(Type myInterface in inters)
					{
						// Compared by full name, so any interface with this name matches
						// regardless of which assembly defines it.
						if (myInterface.FullName == "QuaviLor.Dashboard.Components.IComponentInterface")
						{
							object objComponent;
							try
							{
								objComponent = Activator.CreateInstance(myType);
							}
							catch (System.Exception eX)
							{
								// A constructor failure removes the feature from the current pin
								// list, shows the error dialog with support details, records the
								// failure and saves prefs before the next type is tried.
								switch (strPinLocation)
								{
									case "Top":
										myPrefs.igTopPin.RemoveFeature(ifList[t].DLLName);
										break;

									case "Bottom":
										myPrefs.igBottomPin.RemoveFeature(ifList[t].DLLName);
										break;

									case "None":
										myPrefs.igNonePin.RemoveFeature(ifList[t].DLLName);
										break;
								}

								// The .extra file sits in the same folder and is named after the
								// DLL file name plus .extra, so clock.dul gives clock.dul.extra;
								// without it the dialog gets the SupportEmail and SupportURL of a
								// freshly constructed ExtraPimsXml.
								string extraName = Path.GetFileName(ifList[t].DLLName) + ".extra";
								ExtraPimsXml extraFile = new ExtraPimsXml();
								if (File.Exists(Application.StartupPath + "\\Downloaded Components\\" + extraName))
									ExtraSerializer.Deserialize(ref extraFile, Application.StartupPath + "\\Downloaded Components\\" + extraName);
								ComponentExceptionForm cef = new ComponentExceptionForm();
								cef.DLL = ifList[t].DLLName;
								cef.ExceptionText = eX.ToString();
								cef.SupportEmail = extraFile.SupportEmail;
								cef.Website = extraFile.SupportURL;
								// ShowDialog blocks, so loading pauses until the user closes the
								// dialog.
								cef.ShowDialog();

								alIgnoreLoad.Add(new AssemblyIgnoreLoad(eX.GetType().FullName, eX.Message, ifList[t].DLLName, true));
								PrefsSerializer.Serialize(ref myPrefs);
								continue;
							}

							// The component is added before its attributes are read, so the
							// settings below address it as the last element of alComponents.
							alComponents.Add(objComponent);
							// Defaults used when the type has no InitialHeightAttribute or
							// ComponentTitleAttribute.
							int nHeight = 100;
							string strTitle = "Dashboard Component";
							bool bPrefs = false;
							// Passing false leaves out attributes declared on base classes.
							object[] myAttributes = myType.GetCustomAttributes(false);
							if (myAttributes != null)
							{
								foreach(object myObject in myAttributes)
								{
									if (myObject is InitialHeightAttribute)
									{
										nHeight = ((InitialHeightAttribute)myObject).Value;
									}
									else if (myObject is HasPrefsAttribute)
									{
										bPrefs = true;
									}
									else if (myObject is ComponentTitleAttribute)
									{
										strTitle = ((ComponentTitleAttribute)myObject).Value;
									}
									else if (myObject is ComponentIconAttribute)
									{
										object objIcon = ((ComponentIconAttribute)myObject).Value;
										if (objIcon is Icon)
											mainSplash.AddIcon(objIcon as Icon);
										else if (objIcon is Bitmap)
											mainSplash.AddIcon(objIcon as Bitmap);
									}
								}
							}
							// A feature saved as minimized starts at height 19, the height
							// InitializeComponents treats as minimized, while LastHeight keeps the
							// full height; for example, InitialHeight 150 saved minimized gives
							// Height 19 and LastHeight 150.
							if (ifList[t].Minimized == false)
							{
								((IComponentInterface)(alComponents[alComponents.Count-1])).Height = nHeight;
								((IComponentInterface)(alComponents[alComponents.Count-1])).LastHeight = nHeight;
								((IComponentInterface)(alComponents[alComponents.Count-1])).Closed = false;
							}
							else
							{
								((IComponentInterface)(alComponents[alComponents.Count-1])).Height = 19;
								((IComponentInterface)(alComponents[alComponents.Count-1])).LastHeight = nHeight;
								((IComponentInterface)(alComponents[alComponents.Count-1])).Closed = true;
							}
							((IComponentInterface)(alComponents[alComponents.Count-1])).ComponentTitle = strTitle;
							((IComponentInterface)(alComponents[alComponents.Count-1])).MyFeature = ifList[t];
							break;
						}
					}
				}
			}

			// InitializeComponents returns its own failures, which are appended after the loading
			// failures.
			alIgnoreLoad.AddRange(InitializeComponents());
			if (alComponents.Count == 0)
				return alIgnoreLoad;
			// The last component's bottom edge is the stack height, since InitializeComponents
			// stacks them from 0 with no gaps; heights 100, 19 and 150 put the last one at Top 119
			// and give Height 269.
			this.Height = ((IComponentInterface)(alComponents[alComponents.Count-1])).Top + ((IComponentInterface)(alComponents[alComponents.Count-1])).Height;
			return alIgnoreLoad;
		}

		/// <summary>
		/// Places every component one under another from Top 0 at width 156, gives each its list
		/// index as Tag along with the screen side, browser location and pin location from prefs,
		/// then runs menu creation, InitializeControl, Show and CheckThemeElements. An exception
		/// from those calls drops the component from the list and from the current pin list in
		/// prefs, and reports it in the returned list.
		/// </summary>
		private ArrayList InitializeComponents()
		{
			ArrayList alIgnoreLoad = new ArrayList();
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);
			bool bDropped = false;
			int curHeight = 0;
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				// Theme values are assigned before InitializeControl and CheckThemeElements run.
				GiveComponentTheme(alComponents[i]);
				((IComponentInterface)alComponents[i]).Parent = this;
				((IComponentInterface)alComponents[i]).Top = curHeight;
				((IComponentInterface)alComponents[i]).Left = 0;
				((IComponentInterface)alComponents[i]).Width = 156;
				((IComponentInterface)alComponents[i]).Tag = i;
				((IComponentInterface)alComponents[i]).ScreenSide = myPrefs.pnPrefs.strSide;
				((IComponentInterface)alComponents[i]).BrowserLocation = myPrefs.pnPrefs.BrowserLocation;
				((IComponentInterface)alComponents[i]).IsDesigning = false;
				((IComponentInterface)alComponents[i]).PinLocation = strPinLocation;

				

				try
				{
					((IComponentInterface)alComponents[i]).CreateComponentMenu();
					((IComponentInterface)alComponents[i]).InitializeControl();
				
					((IComponentInterface)alComponents[i]).Show();
					((IComponentInterface)alComponents[i]).CheckThemeElements();
				}
				catch(System.Exception exX)
				{
					// MyFeature was set by LoadComponents, so the DLL name here is the saved
					// feature's name.
					InstalledFeature feature = ((IComponentInterface)alComponents[i]).MyFeature;

					string extraName = Path.GetFileName(feature.DLLName) + ".extra";
					ExtraPimsXml extraFile = new ExtraPimsXml();
					if (File.Exists(Application.StartupPath + "\\Downloaded Components\\" + extraName))
						ExtraSerializer.Deserialize(ref extraFile, Application.StartupPath + "\\Downloaded Components\\" + extraName);
					ComponentExceptionForm cef = new ComponentExceptionForm();
					cef.DLL = feature.DLLName;
					cef.ExceptionText = exX.ToString();
					cef.SupportEmail = extraFile.SupportEmail;
					cef.Website = extraFile.SupportURL;
					cef.ShowDialog();

					((IComponentInterface)alComponents[i]).Dispose();
					((IComponentInterface)alComponents[i]).Hide();
					alComponents.RemoveAt(i);
					alIgnoreLoad.Add(new AssemblyIgnoreLoad(exX.GetType().FullName, exX.Message, feature.DLLName, true));
					switch (strPinLocation)
					{
						case "Top":
							myPrefs.igTopPin.RemoveFeature(feature.DLLName);
							break;

						case "Bottom":
							myPrefs.igBottomPin.RemoveFeature(feature.DLLName);
							break;

						case "None":
							myPrefs.igNonePin.RemoveFeature(feature.DLLName);
							break;
					}
					PrefsSerializer.Serialize(ref myPrefs);
					// Stepping back keeps i on the element that moved into the removed slot, and
					// curHeight is not advanced, so the next component takes the dropped one's
					// Top.
					i -= 1;
					// A component was dropped, so the remaining ones are re-stacked and re-tagged
					// after the loop.
					bDropped = true;
					continue;
				}
				// Height 19 marks a component restored as minimized, so its minimized handler
				// runs; any other height gets the maximized handler.
				if (((IComponentInterface)alComponents[i]).Height == 19)
					((IComponentInterface)alComponents[i]).ComponentMinimized();
				else
					((IComponentInterface)alComponents[i]).ComponentMaximized();
				
				// curHeight is the running sum of heights, so heights 100 and 19 give Tops 0, 100
				// and 119.
				curHeight += ((IComponentInterface)alComponents[i]).Height;
			}
			
			// Without a drop, Tags stay equal to list indices; after a drop ReTagComponents
			// replaces them.
			if (bDropped)
				ReTagComponents();
			return alIgnoreLoad;
		}

		/// <summary>
		/// Copies the current theme's component bitmaps, colours and font onto one component;
		/// currentTheme must already be set.
		/// </summary>
		private void GiveComponentTheme(object objComponent)
		{
			((IComponentInterface)objComponent).V2BmpComponentBackground = currentTheme.V2ComponentBackground;
			((IComponentInterface)objComponent).V2BmpComponentTitleBar = currentTheme.V2ComponentTitleBar;
			((IComponentInterface)objComponent).V2BmpMaximizeButton = currentTheme.V2ComponentMaximizeButton;
			((IComponentInterface)objComponent).V2BmpMaximizeButtonDown = currentTheme.V2ComponentMaximizeButtonDown;
			((IComponentInterface)objComponent).V2BmpMaximizeButtonHighlight = currentTheme.V2ComponentMaximizeButtonHighlight;
			((IComponentInterface)objComponent).V2BmpMinimizeButton = currentTheme.V2ComponentMinimizeButton;
			((IComponentInterface)objComponent).V2BmpMinimizeButtonDown = currentTheme.V2ComponentMinimizeButtonDown;
			((IComponentInterface)objComponent).V2BmpMinimizeButtonHighlight = currentTheme.V2ComponentMinimizeButtonHighlight;
			((IComponentInterface)objComponent).ComponentTextColor = currentTheme.V2FontColor;
			((IComponentInterface)objComponent).ComponentTitleColor = currentTheme.V2TitleColor;
			((IComponentInterface)objComponent).ComponentTextHighlight = currentTheme.V2HighlightColor;
			// If constructing the theme's font throws, Times New Roman at 8 points is used
			// instead.
			try
			{
				((IComponentInterface)objComponent).ComponentFont = new Font(currentTheme.V2FontName, 7.5F);
			}
			catch (System.Exception)
			{
				((IComponentInterface)objComponent).ComponentFont = new Font("Times New Roman", 8F);
			}
		}

		/// <summary>
		/// Appends a component created elsewhere to the bottom of the stack with the given pinning
		/// permission and this container's pin location, then re-stacks; it is not themed or
		/// initialized here.
		/// </summary>
		public void AddComponent(object objComponent, bool bPinningAllowed)
		{
			((IComponentInterface)objComponent).Parent = this;
			((IComponentInterface)objComponent).AllowPinning = bPinningAllowed;
			((IComponentInterface)objComponent).PinLocation = strPinLocation;
			((IComponentInterface)objComponent).CreateComponentMenu();
			alComponents.Add(objComponent);
			ReTagComponents();
		}

        /// <summary>
        /// Loads one component file at run time and returns null when the component was added, or
        /// an AssemblyIgnoreLoad saying why not. A .dll path is used as given and a .dul is
        /// converted first. Unlike LoadComponents, only the first type whose instance is created is
        /// taken; ComponentInstalled is called on it, and it gets a fresh InstalledFeature rather
        /// than one read from prefs.
        /// </summary>
        public AssemblyIgnoreLoad LoadSingleComponent(string DLLPath)
        {
            string strPath = "";

            if (Path.GetExtension(DLLPath) == ".dll")
                strPath = DLLPath;
            else if (Path.GetExtension(DLLPath) == ".dul")
            {
                DulComponents dulComponents = new DulComponents();
                strPath = dulComponents.GetComponentBinary(DLLPath);
            }

            // Covers an unknown extension as well as a .dul that GetComponentBinary could not
            // resolve.
            if (strPath == "")
                return new AssemblyIgnoreLoad("System.ArgumentException", "Filename cannot be a zero-length string.", strPath, false);
            
            if (!File.Exists(strPath))
                return new AssemblyIgnoreLoad("System.IO.FileNotFoundException", "Component could not be loaded. The component's file is midding.", strPath, false);

            Assembly assembly;
            AssemblyIgnoreLoad failure = null;
            try { assembly = Assembly.LoadFrom(strPath); }
            catch (System.IO.FileLoadException fl)
            {
                return new AssemblyIgnoreLoad("System.IO.FileLoadException", fl.Message, Path.GetFileName(strPath), false);
            }
            catch (System.ArgumentNullException an)
            {
                return new AssemblyIgnoreLoad("System.ArgumentNullException", an.Message, Path.GetFileName(strPath), false);
            }
            catch (System.ArgumentException ae)
            {
                return new AssemblyIgnoreLoad("System.ArgumentException", ae.Message, Path.GetFileName(strPath), false);
            }
            catch (System.BadImageFormatException bif)
            {
                return new AssemblyIgnoreLoad("System.BadImageFormatException", bif.Message, Path.GetFileName(strPath), false);
            }

            Type[] myTypes;
            try { myTypes = assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException rtle)
            {
                return new AssemblyIgnoreLoad("System.Reflection.ReflectionTypeLoadException", rtle.Message, strPath, false);
            }

            if (myTypes == null)
                return new AssemblyIgnoreLoad("System.BadImageFormatException", "No types were found within the assembly.", strPath, false);
            foreach (Type myType in myTypes)
            {
                bool bBreak = false;
                System.Type[] inters = myType.GetInterfaces();
                if (inters == null)
                {
                    continue;
                }
                foreach (Type myInterface in inters)
                {
                    if (myInterface.FullName == "QuaviLor.Dashboard.Components.IComponentInterface")
                    {
                        object objComponent;
                        try
                        {
                            objComponent = Activator.CreateInstance(myType);
                        }
                        catch (System.Exception eX)
                        {
                            // Prefs are read only on this failure path, to remove the file name
                            // from the current pin list before the error dialog is shown.
                            PrefsClass myPrefs = new PrefsClass();
                            PrefsSerializer.Deserialize(ref myPrefs);
                            switch (strPinLocation)
                            {
                                case "Top":
                                    myPrefs.igTopPin.RemoveFeature(Path.GetFileName(DLLPath));
                                    break;

                                case "Bottom":
                                    myPrefs.igBottomPin.RemoveFeature(Path.GetFileName(DLLPath));
                                    break;

                                case "None":
                                    myPrefs.igNonePin.RemoveFeature(Path.GetFileName(DLLPath));
                                    break;
                            }
                            string extraName = Path.GetFileName(DLLPath) + ".extra";
                            ExtraPimsXml extraFile = new ExtraPimsXml();
                            if (File.Exists(Application.StartupPath + "\\Downloaded Components\\" + extraName))
                                ExtraSerializer.Deserialize(ref extraFile, Application.StartupPath + "\\Downloaded Components\\" + extraName);
                            ComponentExceptionForm cef = new ComponentExceptionForm();
                            cef.DLL = Path.GetFileName(DLLPath);
                            cef.ExceptionText = eX.ToString();
                            cef.SupportEmail = extraFile.SupportEmail;
                            cef.Website = extraFile.SupportURL;
                            cef.ShowDialog();

                            failure = new AssemblyIgnoreLoad(eX.GetType().FullName, eX.Message, Path.GetFileName(DLLPath), true);
                            PrefsSerializer.Serialize(ref myPrefs);
                            // This ends the current type's interface loop without a match, so the
                            // next type in the assembly is tried.
                            continue;
                        }

                        ((IComponentInterface)objComponent).ComponentInstalled();
                        // ComponentInstalled has just run on the new instance, before it joins the
                        // list and is sized.
                        alComponents.Add(objComponent);
                        int nHeight = 100;
                        string strTitle = "Dashboard Component";
                        
                        object[] myAttributes = myType.GetCustomAttributes(false);
                        if (myAttributes != null)
                        {
                            foreach (object myObject in myAttributes)
                            {
                                if (myObject is InitialHeightAttribute)
                                {
                                    nHeight = ((InitialHeightAttribute)myObject).Value;
                                }
                                else if (myObject is ComponentTitleAttribute)
                                {
                                    strTitle = ((ComponentTitleAttribute)myObject).Value;
                                }
                            }
                        }
                        ((IComponentInterface)(alComponents[alComponents.Count - 1])).Height = nHeight;
                        ((IComponentInterface)(alComponents[alComponents.Count - 1])).LastHeight = nHeight;
                        ((IComponentInterface)(alComponents[alComponents.Count - 1])).ComponentTitle = strTitle;
                        ((IComponentInterface)(alComponents[alComponents.Count - 1])).MyFeature = new InstalledFeature(Path.GetFileName(DLLPath), false, nHeight, strTitle);
                        // A null result from InitializeSingleComponent keeps any creation failure
                        // recorded for an earlier type, so the method can return a failure even
                        // though a later type was added.
                        failure = InitializeSingleComponent(alComponents[alComponents.Count - 1]) ?? failure;
                        bBreak = true;
                        break;
                    }
                }
                // Only the first created type is taken, whereas LoadComponents takes every
                // matching type.
                if (bBreak == true)
                    break;
            }
            // Runs even when nothing was added, which also raises ComponentSetChanged.
            SizeUserControl();
            return failure;
        }
        
		/// <summary>
		/// Places one newly added component below the previous last one, themes it and runs its
		/// setup calls. It returns null on success, or an AssemblyIgnoreLoad after removing the
		/// component from the list and from the current pin list. The random Tag set here is
		/// replaced by ReTagComponents on success.
		/// </summary>
		private AssemblyIgnoreLoad InitializeSingleComponent(object objComponent)
		{
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);

            ((IComponentInterface)objComponent).Parent = this;
            // Count - 2 is the component just above the new one; when the new one is alone, Top is
            // left as it is and ReTagComponents sets it to 0 on success.
            if (alComponents.Count - 2 != -1)
                ((IComponentInterface)objComponent).Top = ((IComponentInterface)alComponents[alComponents.Count - 2]).Top + ((IComponentInterface)alComponents[alComponents.Count - 2]).Height;
            ((IComponentInterface)objComponent).Left = 0;
            ((IComponentInterface)objComponent).Width = 156;
            ((IComponentInterface)objComponent).Tag = ((new Random()).Next(1000000));
            ((IComponentInterface)objComponent).ScreenSide = myPrefs.pnPrefs.strSide;
            ((IComponentInterface)objComponent).BrowserLocation = myPrefs.pnPrefs.BrowserLocation;
            ((IComponentInterface)objComponent).IsDesigning = false;
            ((IComponentInterface)objComponent).PinLocation = strPinLocation;
            // Theming follows the layout properties here, but as in InitializeComponents it
            // precedes InitializeControl.
            GiveComponentTheme(objComponent);

			

			try
			{
				((IComponentInterface)objComponent).CreateComponentMenu();
				((IComponentInterface)objComponent).InitializeControl();
				((IComponentInterface)objComponent).Show();
				((IComponentInterface)objComponent).CheckThemeElements();
			}
			catch(System.Exception exX)
			{
				// On failure the component is removed from the list and its prefs, and the failure
				// is returned; no handler runs on the disposed object.
				InstalledFeature feature = ((IComponentInterface)objComponent).MyFeature;

				string extraName = Path.GetFileName(feature.DLLName) + ".extra";
				ExtraPimsXml extraFile = new ExtraPimsXml();
				if (File.Exists(Application.StartupPath + "\\Downloaded Components\\" + extraName))
					ExtraSerializer.Deserialize(ref extraFile, Application.StartupPath + "\\Downloaded Components\\" + extraName);
				ComponentExceptionForm cef = new ComponentExceptionForm();
				cef.DLL = feature.DLLName;
				cef.ExceptionText = exX.ToString();
				cef.SupportEmail = extraFile.SupportEmail;
				cef.Website = extraFile.SupportURL;
				cef.ShowDialog();

				((IComponentInterface)objComponent).Dispose();
				((IComponentInterface)objComponent).Hide();
				alComponents.Remove(objComponent);
				switch (strPinLocation)
				{
					case "Top":
						myPrefs.igTopPin.RemoveFeature(feature.DLLName);
						break;

					case "Bottom":
						myPrefs.igBottomPin.RemoveFeature(feature.DLLName);
						break;

					case "None":
						myPrefs.igNonePin.RemoveFeature(feature.DLLName);
						break;
				}
				PrefsSerializer.Serialize(ref myPrefs);
				return new AssemblyIgnoreLoad(exX.GetType().FullName, exX.Message, feature.DLLName, true);
			}
			if (((IComponentInterface)objComponent).Height == 19)
				((IComponentInterface)objComponent).ComponentMinimized();
			else
				((IComponentInterface)objComponent).ComponentMaximized();
            // Re-stacks all components and replaces the random Tag with a position-based one.
            ReTagComponents();
			return null;
		}

		/// <summary>
		/// Resizes the control, then re-stacks every component from Top 0 in list order and gives
		/// each a new Tag. The Tag for position t comes from a Random seeded with t, so it depends
		/// only on the position: moving a component changes its Tag, and any Tag a caller kept from
		/// before refers to whatever now sits at that position.
		/// </summary>
		private void ReTagComponents()
		{
			// SizeUserControl only sums heights, so running it before the Tops change does not
			// alter the result.
			SizeUserControl();

			int curHeight = 0;
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				((IComponentInterface)alComponents[t]).Parent = this;
				((IComponentInterface)alComponents[t]).Left = 0;
				((IComponentInterface)alComponents[t]).Top = curHeight;
				((IComponentInterface)alComponents[t]).Tag = new Random(t).Next(1000000);
				curHeight += ((IComponentInterface)alComponents[t]).Height;
			}
		}

		/// <summary>
		/// Removes the first component whose Tag matches. The component is told it is closing, then
		/// hidden and disposed. It is dropped from the list, from the current pin list and, through
		/// its assembly name, from the saved dependencies. The stack is then re-tagged, and a
		/// parent that is an OuterComponentContainer rechecks its height.
		/// </summary>
		public void RemoveSingleComponent(int Tag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).Tag == Tag)
				{
					((IComponentInterface)alComponents[t]).ClosingComponent();
					((IComponentInterface)alComponents[t]).Hide();
					((IComponentInterface)alComponents[t]).Dispose();

					string strDependName = alComponents[t].GetType().Assembly.GetName().Name;
					string strDLLName = ((IComponentInterface)alComponents[t]).MyFeature.DLLName;
					alComponents.RemoveAt(t);

					PrefsClass myPrefs = new PrefsClass();
					PrefsSerializer.Deserialize(ref myPrefs);

					switch (strPinLocation)
					{
						case "Top":
							// By name: a component that failed to load keeps its prefs entry but
							// has no panel, so the panel's index may point at another entry.
							myPrefs.igTopPin.RemoveFeature(strDLLName);
							break;

						case "None":
							myPrefs.igNonePin.RemoveFeature(strDLLName);
							break;

						case "Bottom":
							myPrefs.igBottomPin.RemoveFeature(strDLLName);
							break;
					}

					// The dependency and DLL names are taken before RemoveAt, because
					// alComponents[t] is a different object afterwards.
					myPrefs.dcDepends.RemoveDependenciesForComponent(strDependName);
					PrefsSerializer.Serialize(ref myPrefs);

					ReTagComponents();

					if (this.Parent is OuterComponentContainer)
						((OuterComponentContainer)this.Parent).CheckControlHeight();
					
					break;
				}
			}
		}

		/// <summary>
		/// Removes components by DLL name, compared case-insensitively. The name is then removed
		/// from all three pin lists, and its file name's dependencies are removed, whether or not a
		/// loaded component matched.
		/// </summary>
		public void RemoveSingleComponent(string DLL)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			int t = 0;
			for (t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).MyFeature.DLLName.ToLower() == DLL.ToLower())
				{
					((IComponentInterface)alComponents[t]).ClosingComponent();
					((IComponentInterface)alComponents[t]).Hide();
					((IComponentInterface)alComponents[t]).Dispose();
					alComponents.RemoveAt(t);

					ReTagComponents();

					if (this.Parent is OuterComponentContainer)
						((OuterComponentContainer)this.Parent).CheckControlHeight();
				}
			}
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);
			myPrefs.igTopPin.RemoveFeature(DLL);
			myPrefs.igBottomPin.RemoveFeature(DLL);
			myPrefs.igNonePin.RemoveFeature(DLL);
			// Dependencies are keyed here by the file name part of DLL, while the Tag overload
			// uses the component's assembly name.
			myPrefs.dcDepends.RemoveDependenciesForComponent(Path.GetFileName(DLL));
			PrefsSerializer.Serialize(ref myPrefs);
		}

		/// <summary>
		/// Moves the component tagged ComponentTag to the slot of the one tagged MyTag, re-stacks,
		/// and writes the new order into the current pin list in prefs.
		/// </summary>
		public void ComponentDragged(int MyTag, int ComponentTag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			int nTarget = -1;
			int nDragged = -1;
			// nTarget is the index of the drop target and nDragged the index of the dragged
			// component. The else-if means that if both tags are equal, only nTarget is set.
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				if (((IComponentInterface)alComponents[i]).Tag == MyTag)
				{
					nTarget = i;
				}
				else if (((IComponentInterface)alComponents[i]).Tag == ComponentTag)
				{
					nDragged = i;
				}
			}

			object thisComponent;
			// If the dragged tag was not found, nDragged stays -1 and ArrayList indexing throws
			// ArgumentOutOfRangeException, so the drag is ignored.
			try
			{
				thisComponent = alComponents[nDragged];
			}
			catch (System.ArgumentOutOfRangeException)
			{
				return;
			}
			catch (System.IndexOutOfRangeException)
			{
				return;
			}

			alComponents.RemoveAt(nDragged);
			// Dropping onto a component above it (nDragged > nTarget) inserts at the target's index,
			// so the dragged component sits above the target. Dropping onto one below
			// (nDragged < nTarget) inserts at nTarget-1 because removal shifted the target up one
			// slot. For example, with nDragged=1 and nTarget=3, the target moves to index 2 and the
			// component is inserted at 2, ahead of it.
			if (nDragged > nTarget)
			{
				alComponents.Insert(nTarget, thisComponent);
			}
			else
			{
				if (nTarget == 0)
				{
					alComponents.Insert(0, thisComponent);
				}
				else
				{
					alComponents.Insert(nTarget-1, thisComponent);
				}
			}
			ReTagComponents();
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);
			InstalledFeature[] myFeatures = new InstalledFeature[alComponents.Count];
			ArrayList alShown = new ArrayList();
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				myFeatures[i] = ((IComponentInterface)alComponents[i]).MyFeature;
				alShown.Add(myFeatures[i].DLLName);
			}
			// Saved entries without a panel (a missing, ignored or failed file) keep their places;
			// the panels' entries fill the other places in the new order.
			InstalledFeature[] ifSaved = (strPinLocation == "Top" ? myPrefs.igTopPin : (strPinLocation == "Bottom" ? myPrefs.igBottomPin : myPrefs.igNonePin)).ifFeature;
			int nShown = 0;
			for (int i = 0 ; ifSaved != null && i < ifSaved.Length ; i ++)
			{
				if (alShown.Contains(ifSaved[i].DLLName))
				{
					alShown.Remove(ifSaved[i].DLLName);
					ifSaved[i] = myFeatures[nShown ++];
				}
			}
			// For example, saved [A, X, B] with X missing and panels now [B, A] becomes [B, X, A]
			// with nShown 2; if a panel had no saved entry, nShown falls short and only the
			// panels' features are saved, dropping unmatched saved entries.
			if (nShown == myFeatures.Length)
				myFeatures = ifSaved;

			switch (strPinLocation)
			{
				case "Top":
					myPrefs.igTopPin.ifFeature = myFeatures;
					break;

				case "Bottom":
					myPrefs.igBottomPin.ifFeature = myFeatures;
					break;

				default:
					myPrefs.igNonePin.ifFeature = myFeatures;
					break;
			}
			PrefsSerializer.Serialize(ref myPrefs);
		}

		/// <summary>
		/// Forwards to the containing form, which must be a MainForm for the cast to succeed.
		/// </summary>
		public void ResumeAutoHide()
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			((MainForm)FindForm()).ResumeAutoHide();
		}

		public void ContainerMessage(string Message)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		void IMainForm.ContainerMessage(string Message, string Param1)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		void IMainForm.ContainerMessage(string Message, string Param1, string Param2)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		void IMainForm.ContainerMessage(string Message, string Param1, string Param2, string Param3)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		public void ChangeTheme()
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		public void SwitchSide(string ScreenSide)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			// SwitchingSide is called while ScreenSide still holds the old value.
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				((IComponentInterface)alComponents[t]).SwitchingSide();
				((IComponentInterface)alComponents[t]).ScreenSide = ScreenSide;
			}
		}

		public void RestoreWindow()
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		public void ComponentPrefs(int nComponent)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Re-stacks every component from Top 0 by its current height and resizes the control,
		/// keeping Tags unchanged, unlike ReTagComponents.
		/// </summary>
		public void ComponentResize(int nComponent)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
				int curTop = 0;
				for (int t = 0 ; t < alComponents.Count ; t ++)
				{
					((IComponentInterface)alComponents[t]).Top = curTop;
					curTop += ((IComponentInterface)alComponents[t]).Height;
				}
				SizeUserControl();
		}

		/// <summary>
		/// Looks a component up by its type's full name and returns the Tag of the first match, or
		/// -1; that Tag holds only until the next ReTagComponents.
		/// </summary>
		public int FindComponent(string ComponentClass)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (alComponents[t].GetType().FullName == ComponentClass)
				{
					return ((IComponentInterface)alComponents[t]).Tag;
				}
			}
			return -1;
		}

		public void HaltAutoHide()
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			((MainForm)FindForm()).HaltAutoHide();
		}

		/// <summary>
		/// Delivers a message between components by Tag. The sender's type full name is looked up
		/// first, with the last match winning, and the first component with the target Tag receives
		/// that name and the message. MESSAGE_FAILED is returned when either Tag is unknown.
		/// </summary>
		public ComponentMessageResult RelayMessage(int nSender, int nTag, ComponentMessage message)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			string strComponentClass = "";
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).Tag == nSender)
				{
					strComponentClass = alComponents[t].GetType().FullName;
				}
			}

			if (strComponentClass == "")
			{
				return ComponentMessageResult.MESSAGE_FAILED;
			}

			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).Tag == nTag)
				{
					return ((IComponentInterface)alComponents[t]).ReceiveMessage(strComponentClass, message);
				}
			}
			return ComponentMessageResult.MESSAGE_FAILED;
		}

		public void ComponentResizeDone()
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
            SizeUserControl();
		}

		public void ScrollWheelMoved(int nDelta)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			if (ScrollWheel != null)
			{
				ScrollWheel(nDelta);
			}
		}

		/// <summary>
		/// Requires an OuterComponentContainer parent, which takes the component and pins it at
		/// strLocation; removing it from this list first lets ReTagComponents close the gap it
		/// leaves.
		/// </summary>
		public void PinComponent(object objComponent, string strLocation)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			alComponents.Remove(objComponent);
			
			((OuterComponentContainer)this.Parent).PinComponent(objComponent, strLocation);
			ReTagComponents();
		}

		/// <summary>
		/// Same pattern as PinComponent, but Parent must be a MainForm or the cast throws.
		/// </summary>
		public void UnpinComponent(object objComponent)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			alComponents.Remove(objComponent);
			((MainForm)this.Parent).UnpinComponent(objComponent);
			ReTagComponents();
		}
        
		/// <summary>
		/// Clears the Minimized flag on the panel's feature and on the matching saved entry in the
		/// current pin list, found by DLL name; prefs are saved even when no component has the Tag.
		/// </summary>
		public void ComponentMaximized(int Tag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);

			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				if (((IComponentInterface)alComponents[i]).Tag == Tag)
				{
					string strDLLName = ((IComponentInterface)alComponents[i]).MyFeature.DLLName;
					// Kept in step with prefs, since a drag saves the panels' features.
					((IComponentInterface)alComponents[i]).MyFeature.Minimized = false;
					switch (strPinLocation)
					{
						case "Top":
							myPrefs.igTopPin.ifFeature[myPrefs.igTopPin.FindComponent(strDLLName)].Minimized = false;
							break;

						case "Bottom":
							myPrefs.igBottomPin.ifFeature[myPrefs.igBottomPin.FindComponent(strDLLName)].Minimized = false;
							break;

						default:
							myPrefs.igNonePin.ifFeature[myPrefs.igNonePin.FindComponent(strDLLName)].Minimized = false;
							break;
					}
					break;
				}
			}
			PrefsSerializer.Serialize(ref myPrefs);
		}

		/// <summary>
		/// Mirror of ComponentMaximized that sets the Minimized flag instead of clearing it.
		/// </summary>
		public void ComponentMinimized(int Tag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
            int nMinimized = -1;
            PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);

			for (int i = 0 ; i < alComponents.Count ; i ++)
            {
                if (i > alComponents.Count - 1)
                    break;
				if (((IComponentInterface)alComponents[i]).Tag == Tag)
				{
                    nMinimized = i;
					string strDLLName = ((IComponentInterface)alComponents[i]).MyFeature.DLLName;
					((IComponentInterface)alComponents[i]).MyFeature.Minimized = true;
					switch (strPinLocation)
					{
						case "Top":
							myPrefs.igTopPin.ifFeature[myPrefs.igTopPin.FindComponent(strDLLName)].Minimized = true;
							break;

						case "Bottom":
							myPrefs.igBottomPin.ifFeature[myPrefs.igBottomPin.FindComponent(strDLLName)].Minimized = true;
							break;

						default:
							myPrefs.igNonePin.ifFeature[myPrefs.igNonePin.FindComponent(strDLLName)].Minimized = true;
							break;
					}
					break;
				}
			}
			PrefsSerializer.Serialize(ref myPrefs);
		}

		/// <summary>
		/// Returns the list index, which is also the position in the stack from the top, or -1 for
		/// an unknown Tag.
		/// </summary>
		public int GetMyLocation(int Tag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).Tag == Tag)
				{
					return t;
				}
			}
			return -1;
		}

		/// <summary>
		/// Shifts the dragged component and every one below it up by the dragged component's
		/// height, closing the gap it leaves. With heights 100, 50 and 80 and the second one
		/// dragged, Tops 100 and 150 become 50 and 100.
		/// </summary>
		public void ComponentDragging(int Tag)
		{
			IMainFormCred.CheckCredentials(Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly());
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (((IComponentInterface)alComponents[t]).Tag == Tag)
				{
					for (int i = t ; i < alComponents.Count ; i ++)
					{
						((IComponentInterface)alComponents[i]).Top -= ((IComponentInterface)alComponents[t]).Height;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Builds currentTheme from the theme name saved in prefs; it runs from the Load handler.
		/// </summary>
		private void ReadPrefsTheme()
		{
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);

			currentTheme = new ThemeClass(myPrefs.pnPrefs.strCurrentTheme, true);
		}
        
		/// <summary>
		/// Sets Height to the sum of the heights of components not being dragged, so a component
		/// lifted out by a drag takes no space. Heights 100, 50 and 80 with the 50 being dragged
		/// give 180.
		/// </summary>
		private void SizeUserControl()
		{
			int nHeight = 0;
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				IComponentInterface ici = (IComponentInterface)alComponents[t];
				if (ici.BeingDragged == false)
				{
					nHeight += ici.Height;
				}
			}
			this.Height = nHeight;
			if (ComponentSetChanged != null)
			{
				ComponentSetChanged();
			}
		}

		public void ChangeTheme(string strTheme)
		{
			// The theme is saved to prefs before components are re-themed, so a failure while
			// re-theming still leaves the new theme stored. The background is rebuilt from it.
			currentTheme = new ThemeClass(strTheme, true);
			CreateBackgroundImage();
			PrefsClass myPrefs = new PrefsClass();
			PrefsSerializer.Deserialize(ref myPrefs);
			myPrefs.pnPrefs.strCurrentTheme = strTheme;
			PrefsSerializer.Serialize(ref myPrefs);

			this.Invalidate();
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				GiveComponentTheme(alComponents[i]);
				((IComponentInterface)alComponents[i]).CheckThemeElements();
				((IComponentInterface)alComponents[i]).Invalidate();
			}
		}

		public void SuspendAllComponents()
		{
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				((IComponentInterface)alComponents[i]).SuspendComponent();
			}
		}

		public void ResumeAllComponents()
		{
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				((IComponentInterface)alComponents[i]).ResumeComponent();
			}
		}

        /// <summary>
        /// Entry point for startup loading: loads the components for this pin location, sets Height
        /// from the summed heights and returns the AssemblyIgnoreLoad entries for components that
        /// failed.
        /// </summary>
        public ArrayList LoadApp()
        {
            ArrayList alIgnoreLoad = LoadComponents();
            SizeUserControl();
            return alIgnoreLoad;
        }

        /// <summary>
        /// Only notifies each component; they stay in the list and are not hidden or disposed here.
        /// </summary>
        public void ClosingAllComponents()
        {
            for (int i = 0; i < alComponents.Count; i++)
            {
                ((IComponentInterface)alComponents[i]).ClosingComponent();
            }
        }

		/// <summary>
		/// LoadApp themes components from currentTheme, so this handler or ChangeTheme(string) must
		/// have run first.
		/// </summary>
		private void ComponentContainer_Load(object sender, System.EventArgs e)
		{
			ReadPrefsTheme();
		}
		
		/// <summary>
		/// Any drawing failure, including a null bmpBackground before the first Resize, is
		/// swallowed and the background is left undrawn.
		/// </summary>
		private void ComponentContainer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				e.Graphics.DrawImage(bmpBackground, 0, 0);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Fills a fixed 156 by 1000 bitmap by drawing the theme's main background every 3 pixels
		/// down, stretched to the control's current width; the loop runs 1000/3+3 = 336 times. A
		/// missing theme image raises NullReferenceException, which is swallowed for each draw.
		/// </summary>
		private void CreateBackgroundImage()
		{
			try
			{
				bmpBackground = new Bitmap(156, 1000);
			}
			catch (System.ArgumentException)
			{
				return;
			}
			Graphics g = Graphics.FromImage(bmpBackground);
			for (int i = 0 ; i < (bmpBackground.Height/3)+3 ; i ++)
			{
				try
				{
					g.DrawImage(currentTheme.V2MainBackground, 0, i*3, this.Width, currentTheme.V2MainBackground.Height);
				}
				catch (System.NullReferenceException)
				{
				}
			}
			g.Dispose();
		}
        
		private void ComponentContainer_Resize(object sender, System.EventArgs e)
		{
			// The background is built on the first Resize and again by ChangeTheme. Later size
			// changes do not rebuild it.
			if (bmpBackground == null)
				CreateBackgroundImage();
			// Components always take the control's width, overriding the 156 set when they were
			// laid out.
			for (int i = 0 ; i < alComponents.Count ; i ++)
			{
				((IComponentInterface)alComponents[i]).Width = this.Width;
			}
		}

		/// <summary>
		/// Takes a drop point in screen coordinates and finds the component under it, with
		/// inclusive bounds; if one is found it reorders through ComponentDragged and returns true.
		/// Otherwise it only re-stacks, which puts the dragged component back at its list position,
		/// and returns false.
		/// </summary>
		public bool ComponentStoppedMoving(string strTag, int nLeft, int nTop)
		{
			Point thisPoint = this.PointToClient(new Point(nLeft, nTop));
			for (int t = 0 ; t < alComponents.Count ; t ++)
			{
				if (thisPoint.X >= ((IComponentInterface)alComponents[t]).Left & thisPoint.X <= ((IComponentInterface)alComponents[t]).Left + ((IComponentInterface)alComponents[t]).Width)
				{
					if (thisPoint.Y >= ((IComponentInterface)alComponents[t]).Top & thisPoint.Y <= ((IComponentInterface)alComponents[t]).Top + ((IComponentInterface)alComponents[t]).Height)
					{
						ComponentDragged(((IComponentInterface)alComponents[t]).Tag, Convert.ToInt32(strTag));
						return true;
					}
				}
			}
			ReTagComponents();
			return false;
		}
        private bool CheckCredentials(Assembly callingAssembly)
        {
            return false;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            SizeUserControl();
        }
	}
}
