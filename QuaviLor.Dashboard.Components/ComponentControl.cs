/*
 * Hosts one dashboard component as a user control that paints its own themed title bar and body,
 * builds its right-click menu from attributes on the concrete class, and reports moves, resizes,
 * pinning and removal to its parent, which must implement IMainForm. A container sets the theme
 * bitmaps and PinLocation, then calls InitializeControl and CreateComponentMenu before the control
 * is used or disposed. Two 20 ms timers share MovingDirection: one animates minimizing to 19 px
 * and maximizing back to LastHeight, the other animates ResizeComponentTo. While
 * SuppressContainerCalls is set, mouse handling and container calls are skipped so the control can
 * sit in a designer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;

using QuaviLor.Dashboard.Components.Attributes;
using QuaviLor.Dashboard.Components.Controls;
using QuaviLor.Dashboard;

namespace QuaviLor.Dashboard.Components {
    /// <summary>
    /// Subclasses supply the content and override the virtual hooks; this class keeps the frame,
    /// menu, dragging and height animation.
    /// </summary>
    public class ComponentControl : System.Windows.Forms.UserControl, IComponentInterface {
        public bool Closed { get { return bClosed; } set { bClosed = value;} }
        public bool SuppressContainerCalls { set { bSuppressContainerCalls = value; } }
        public bool AllowPinning { set { bAllowPinning = value; } }
        public string PinLocation { set { strPinLocation = value; } }
        /// <summary>
        /// Casts Parent to IMainForm on each read, so it throws if the control has no parent or the
        /// parent does not implement that interface.
        /// </summary>
        public int LocationInStack { get { return ((IMainForm)Parent).GetMyLocation(Tag); } }
        public bool HasPrefs { get { return bHasPrefs; } set { bHasPrefs = value; } }
        /// <summary>
        /// Only false has an extra effect: it turns on AllowDrop, and nothing here turns it off
        /// again.
        /// </summary>
        public bool IsDesigning { set { bIsDesigning = value; if (!value) AllowDrop = true; } }
        public bool BeingDragged { get { return bMoving; } }
        /// <summary>
        /// The setter invalidates so the new title is drawn on the next paint.
        /// </summary>
        public string ComponentTitle { get { return strTitle; } set { strTitle = value; Invalidate(); } }
        public int Tag { get { return nTag; } set { nTag = value; } }
        public string ScreenSide { get { return strSide; } set { strSide = value; } }
        public string BrowserLocation { get { return strBrowserLocation; } set { strBrowserLocation = value; } }
        public InstalledFeature MyFeature { get { return myFeature; } set { myFeature = value; } }
        /// <summary>
        /// The full height to restore when the control is maximized; it is also updated by resizes
        /// and by ResizeComponentTo while minimized.
        /// </summary>
        public int LastHeight { get { return nLastHeight; } set {nLastHeight = value;} }

        public Bitmap ComponentBackgroundImage { get { return v2bmpComponentBackground; } }
        public Color ComponentTextColor { get { return v2colTextColor; } set { v2colTextColor = value; } }
        public Color ComponentTitleColor { get { return v2colTitleColor; } set { v2colTitleColor = value; } }
        public Color ComponentTextHighlight { get { return v2colHighlight; } set { v2colHighlight = value; } }
        public Font ComponentFont { get { return v2fonComponentFont; } set { v2fonComponentFont = value; } }

        /// <summary>
        /// These setters only store the references; the max/min button keeps the images it was
        /// given until InitializeControl or CheckThemeElements runs.
        /// </summary>
        public Bitmap V2BmpMainBackground { set { v2bmpMainBackground = value; } }
        public Bitmap V2BmpComponentBackground { set { v2bmpComponentBackground = value; } }
        public Bitmap V2BmpComponentTitleBar { set { v2bmpComponentTitleBar = value; } }
        public Bitmap V2BmpMinimizeButton { set { v2bmpMinimizeButton = value; } }
        public Bitmap V2BmpMinimizeButtonDown { set { v2bmpMinimizeButtonDown = value; } }
        public Bitmap V2BmpMinimizeButtonHighlight { set { v2bmpMinimizeButtonHighlight = value; } }
        public Bitmap V2BmpMaximizeButton { set { v2bmpMaximizeButton = value; } }
        public Bitmap V2BmpMaximizeButtonDown { set { v2bmpMaximizeButtonDown = value; } }
        public Bitmap V2BmpMaximizeButtonHighlight { set { v2bmpMaximizeButtonHighlight = value; } }

        /// <summary>
        /// True from the moment a left-button drag passes the 4 px threshold until the mouse is
        /// released or moved without the left button.
        /// </summary>
        private bool bMoving = false;
        /// <summary>
        /// maxMinTimer drives minimize and maximize, and resizeTimer drives ResizeComponentTo; both
        /// are configured in InitializeControl.
        /// </summary>
        private System.Timers.Timer maxMinTimer = new System.Timers.Timer();
        private System.Timers.Timer resizeTimer = new System.Timers.Timer();
        /// <summary>
        /// Filled on first paint from ComponentIconAttribute; only the first entry is ever drawn.
        /// </summary>
        private System.Collections.ArrayList alIcons = new ArrayList();
        /// <summary>
        /// Compared against "None", "Top" and "Bottom" when building the menu and when working out
        /// popup positions.
        /// </summary>
        private string strPinLocation = "None";
        private bool bAllowPinning = true;
        private bool bIsDesigning = true;
        /// <summary>
        /// The target height of a running ResizeComponentTo, or -1 when none is running.
        /// </summary>
        private int ResizeHeight = -1;
        private bool bSuppressContainerCalls = false;
        /// <summary>
        /// Shared by both timers and the max/min button, so a running resize also blocks a minimize
        /// or maximize click.
        /// </summary>
        private MovingDirectionEnum MovingDirection = MovingDirectionEnum.None;
        private ComponentButton maxMinButton;
        private System.Drawing.Point ptLastDown = Point.Empty;
        private ImageFormat iconFormat;

        private int nLastHeight;
        private bool bHasPrefs = false;
        private InstalledFeature myFeature;
        private bool bClosed = false;
        /// <summary>
        /// Set and cleared by SuspendComponent and ResumeComponent; subclasses read it.
        /// </summary>
        protected bool bSuspend = false;
        protected string strClassName = "";
        private string strBrowserLocation = "";
        private string strSide = "Right";
        /// <summary>
        /// Stays -1 until the container assigns a tag; the tag identifies this control in every
        /// call made to the container.
        /// </summary>
        private int nTag = -1;
        #region DLL Boundries
        /// <summary>
        /// Used together with GetWindowRect to find the dashboard window's rectangle in
        /// CalculateFormLocation.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint FindWindow(string ClassName, string WindowName);

        [DllImport("user32.dll")]
        public static extern int GetWindowRect(int hwnd, ref RECT rc);

        // Message sending
        [DllImport("user32.dll")]
        private static extern int SendMessage(int _WindowHandler, int _WM_USER, int _data, int _id);
        #endregion
        #region Theme Variables
        protected Bitmap v2bmpMainBackground;
        protected Bitmap v2bmpComponentBackground;
        protected Bitmap v2bmpComponentTitleBar;
        protected Bitmap v2bmpMinimizeButton;
        protected Bitmap v2bmpMaximizeButton;
        protected Bitmap v2bmpMinimizeButtonDown;
        protected Bitmap v2bmpMaximizeButtonDown;
        protected Bitmap v2bmpMinimizeButtonHighlight;
        protected Bitmap v2bmpMaximizeButtonHighlight;
        protected Color v2colTextColor;
        protected Color v2colTitleColor;
        protected Color v2colHighlight;
        protected Font v2fonComponentFont;
        #endregion

        public ComponentControl() : base() {
            InitializeComponent();
            // The control is created hidden; showing it is left to the container through
            // IComponentInterface.Show.
            Visible = false;
            // Double buffering together with user painting in WM_PAINT lets PaintControlV2 draw
            // the whole surface without a separate background erase.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            BackColor = Color.Lime;
        }

        private string strTitle;
        protected ContextMenu thisComponentMenu;
        #region Design View
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Assumes InitializeControl and CreateComponentMenu have both run, since it dereferences
        /// maxMinButton and thisComponentMenu without a null check.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                maxMinTimer.Elapsed -= new System.Timers.ElapsedEventHandler(maxMinTimer_Elapsed);
                resizeTimer.Elapsed -= new System.Timers.ElapsedEventHandler(resizeTimer_Elapsed);
                this.maxMinButton.Click -= new System.EventHandler(this.maxMinButton_Click);
                Paint -= new PaintEventHandler(ComponentControl_Paint);
                this.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseDown);
                this.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseMove);
                this.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseUp);

                // The menu items are disposed one by one before the menu itself; submenu items
                // such as Top and Bottom are not in this list.
                for (int x = 0; x < thisComponentMenu.MenuItems.Count; x++)
                    thisComponentMenu.MenuItems[x].Dispose();

                thisComponentMenu.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Control Overloading
        /// <summary>
        /// This must run before any animation. It creates the max/min button and sets both timers
        /// to tick every 20 ms, on this control's thread.
        /// </summary>
        public virtual void InitializeControl() {
            InitializeMaxMinButton();
            maxMinTimer.AutoReset = true;
            maxMinTimer.Interval = 20;
            maxMinTimer.SynchronizingObject = this;
            maxMinTimer.Elapsed += new System.Timers.ElapsedEventHandler(maxMinTimer_Elapsed);

            resizeTimer.AutoReset = true;
            resizeTimer.Interval = 20;
            resizeTimer.SynchronizingObject = this;
            resizeTimer.Elapsed += new System.Timers.ElapsedEventHandler(resizeTimer_Elapsed);
        }

        public virtual void ComponentInstalled() { }

        public virtual void ClosingComponent() { }

        public virtual void SwitchingSide() { }

        /// <summary>
        /// Must run after PinLocation is set, because the pin or unpin entries are chosen from
        /// strPinLocation when the menu is built. Item order is Preferences with a separator, then
        /// Pin or Unpin, then Suspend, then Remove.
        /// </summary>
        public virtual void CreateComponentMenu() {
            thisComponentMenu = new ContextMenu();

            // Only attributes declared on the concrete class itself are read here, because inherit
            // is false.
            object[] att = GetType().GetCustomAttributes(false);

            if (att != null) {
                foreach (object cAtrib in att) {
                    if (cAtrib is HasPrefsAttribute) {
                        thisComponentMenu.MenuItems.Add(new MenuItem("Preferences", new EventHandler(ShowPrefsClick)));
                        thisComponentMenu.MenuItems.Add(new MenuItem("-"));
                    }
                }
            }

            // A pinned component gets Unpin unless its class carries FixedLocationAttribute; any
            // other location, including "None", gets the Pin submenu.
            if (strPinLocation == "Top" | strPinLocation == "Bottom") {
                bool bFixedLocation = false;
                object[] atts = GetType().GetCustomAttributes(false);
                foreach (object cAtrib in atts) {
                    if (cAtrib is FixedLocationAttribute)
                        bFixedLocation = true;
                }

                if (!bFixedLocation)
                    thisComponentMenu.MenuItems.Add(new MenuItem("Unpin Component", new EventHandler(Unpin)));
            }
            else {
                // Pin component
                thisComponentMenu.MenuItems.Add(new MenuItem("Pin Component"));
                // The submenu entries are added to the last item, which is the "Pin Component"
                // item that was just appended.
                thisComponentMenu.MenuItems[thisComponentMenu.MenuItems.Count - 1].MenuItems.Add("Top",
                    new EventHandler(PinToTop));
                thisComponentMenu.MenuItems[thisComponentMenu.MenuItems.Count - 1].MenuItems.Add("Bottom",
                    new EventHandler(PinToBottom));
            }

            // The Suspend item's text also serves as the suspend state, since SuspendClick decides
            // what to do by reading it.
            if (att != null)
                foreach (object cAttrib in att)
                    if (cAttrib is CanSuspendAttribute)
                        thisComponentMenu.MenuItems.Add(new MenuItem("Suspend this Component", new EventHandler(SuspendClick)));

            // Added last for every component, whatever attributes the class carries.
            thisComponentMenu.MenuItems.Add(new MenuItem("Remove this Component", new EventHandler(ComponentControl_RemoveThisComponent)));
        }

        public virtual void ShowPreferences() { }

        /// <summary>
        /// Relabels the menu item so the next click resumes; it needs thisComponentMenu to exist
        /// already.
        /// </summary>
        public virtual void SuspendComponent() {
            bSuspend = true;

            for (int x = 0; x < thisComponentMenu.MenuItems.Count; x++)
                if (thisComponentMenu.MenuItems[x].Text == "Suspend this Component")
                    thisComponentMenu.MenuItems[x].Text = "Resume this Component";
        }

        public virtual void ResumeComponent() {
            bSuspend = false;

            for (int x = 0; x < thisComponentMenu.MenuItems.Count; x++)
                if (thisComponentMenu.MenuItems[x].Text == "Resume this Component")
                    thisComponentMenu.MenuItems[x].Text = "Suspend this Component";
        }

        /// <summary>
        /// The default answer tells the sender that this component handles no messages; subclasses
        /// override it to reply.
        /// </summary>
        public virtual ComponentMessageResult ReceiveMessage(string ComponentClass, ComponentMessage Message) {
            return ComponentMessageResult.NotImplemented;
        }

        /// <summary>
        /// Chooses the maximize images while minimized and the minimize images otherwise; call it
        /// after new theme bitmaps are assigned so the button matches the current state.
        /// </summary>
        public virtual void CheckThemeElements() {
            if (bClosed) {
                maxMinButton.Images = new Bitmap[]{v2bmpMaximizeButton,
                    v2bmpMaximizeButtonHighlight, v2bmpMaximizeButtonDown };
            }
            else {
                maxMinButton.Images = new Bitmap[]{v2bmpMinimizeButton,
                    v2bmpMinimizeButtonHighlight, v2bmpMinimizeButtonDown };
            }
        }

        /// <summary>
        /// Only the state flag is set here; the timer has already set Height and the button images
        /// before calling these hooks.
        /// </summary>
        public virtual void ComponentMinimized() { bClosed = true; }
        public virtual void ComponentMaximized() { bClosed = false; }
        #endregion

        #region Button Events

        private void InitializeMaxMinButton() {
            maxMinButton = new ComponentButton();
            maxMinButton.Parent = this;

            // The button is placed at a fixed spot on the title bar, 141 px from the left edge and
            // 13 px square, whatever the control's width.
            maxMinButton.Left = 141;
            maxMinButton.Top = 2;
            maxMinButton.PanelWidth = 13;
            maxMinButton.PanelHeight = 13;
            // The images are captured now, so theme bitmaps must be set before InitializeControl
            // for the button to draw correctly.
            maxMinButton.Images = new Bitmap[] { v2bmpMinimizeButton,
                v2bmpMinimizeButtonHighlight, v2bmpMinimizeButtonDown};

            maxMinButton.BringToFront();
            maxMinButton.Click += new EventHandler(maxMinButton_Click);
            maxMinButton.Show();
        }

        /// <summary>
        /// The container performs the actual pinning; it is skipped while the control is in the
        /// designer.
        /// </summary>
        private void PinToTop(object sender, EventArgs e) {
            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).PinComponent(this, "Top");
        }

        private void PinToBottom(object sender, EventArgs e) {
            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).PinComponent(this, "Bottom");
        }

        private void Unpin(object sender, EventArgs e) {
            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).UnpinComponent(this);
        }
        #endregion
        #region Protected Stuffs
        // Make sure that the container is not null
        private bool CheckNullParent() {
            if (Parent == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns a screen position for a popup form of the given size: beside the dashboard
        /// window horizontally, level with this control vertically, and kept above the bottom of
        /// the working area.
        /// </summary>
        protected System.Drawing.Point CalculateFormLocation(int FormWidth, int FormHeight) {
            int nTopLoc = -1;
            int nLeftLoc = -1;
            int nScreenBottom = -1;

            RECT r;
            r = new RECT();
            // The dashboard window is looked up by its title. If no window matches, the handle is
            // zero, GetWindowRect leaves r all zero, and the left position takes the first branch.
            uint hWndDash = FindWindow(null, "Codename: Dashboard");
            GetWindowRect(Convert.ToInt32(hWndDash), ref r);
            // When the dashboard starts at x 0 or further left, the popup is placed 156 px to the
            // right of its left edge; otherwise it is placed to the left of the dashboard, ending
            // where the dashboard begins. For example, with r.left 1700 and FormWidth 300 the
            // popup's left is 1400.
            if (r.left == 0)
                nLeftLoc = 156;
            else if (r.left < 0)
                nLeftLoc = r.left + 156;
            else
                nLeftLoc = r.left - FormWidth;

            // The control's Top is relative to its parent, so the parents' Tops are added up; an
            // unpinned control sits one container level deeper than a pinned one, which is why it
            // adds a third parent.
            if (strPinLocation == "None")
                nTopLoc = Top + Parent.Top + Parent.Parent.Top + Parent.Parent.Parent.Top;
            else
                nTopLoc = Top + Parent.Top + Parent.Parent.Top;

            // The stored preferences are read on each call to find which screen the dashboard is
            // docked on.
            PrefsClass pnParsePrefs = new PrefsClass();
            PrefsSerializer.Deserialize(ref pnParsePrefs);
            nScreenBottom = Screen.PrimaryScreen.WorkingArea.Bottom;
            int x;
            for (x = 0; x < Screen.AllScreens.Length; x++) {
                // The first screen whose device name contains DockScreen supplies the bottom edge;
                // if none matches, the primary screen's working area is used.
                if (Screen.AllScreens[x].DeviceName.IndexOf(pnParsePrefs.pnPrefs.DockScreen) != -1) {
                    nScreenBottom = Screen.AllScreens[x].WorkingArea.Bottom;
                    break;
                }
            }

            // If the form would run past the working-area bottom, it is flipped upward so its
            // bottom lines up with this panel's bottom. It is clamped only if it still does not
            // fit. For example, with nScreenBottom 1040, top 900, FormHeight 300 and Height 100, the
            // top becomes 900 - 300 + 100 = 700, which ends at 1000 and fits.
            if (nTopLoc + FormHeight > nScreenBottom) {
                nTopLoc -= FormHeight;
                nTopLoc += Height;

                if (nTopLoc + FormHeight > nScreenBottom) {
                    nTopLoc = nScreenBottom - FormHeight;
                }
            }

            return new Point(nLeftLoc, nTopLoc);
        }

        /// <summary>
        /// Routes a message to the component with TargetTag through the container, tagged with this
        /// control's own Tag as the sender.
        /// </summary>
        protected ComponentMessageResult SendMessage(int TargetTag, ComponentMessage Message) {
            if (!bSuppressContainerCalls)
                return ((IMainForm)Parent).RelayMessage(Tag, TargetTag, Message);
            else
                return ComponentMessageResult.ComponentInDesignView;
        }

        /// <summary>
        /// Returns the container's answer, or -1 while in the designer.
        /// </summary>
        protected int FindComponent(string ComponentClass) {
            if (!bSuppressContainerCalls)
                return ((IMainForm)Parent).FindComponent(ComponentClass);
            else
                return -1;
        }

        /// <summary>
        /// Any running resize is stopped first so a new target replaces it rather than racing it.
        /// </summary>
        protected void ResizeComponentTo(int NewHeight) {
               resizeTimer.Stop();
            if (Height == NewHeight) {
                // A resize stopped on its way leaves no tick to clear its direction, so it is
                // cleared here.
                if (ResizeHeight != -1)
                    MovingDirection = MovingDirectionEnum.None;
                ResizeHeight = -1;
                return;
            }

            // While minimized, the height is not changed; the new value is stored as LastHeight
            // and takes effect on the next maximize.
            if (bClosed) {
                LastHeight = NewHeight;
            }
            else {
                // The timer grows or shrinks the height 2 px per tick until it reaches or passes
                // ResizeHeight.
                ResizeHeight = NewHeight;
                if (Height < NewHeight) {
                    MovingDirection = MovingDirectionEnum.Maximize;
                    resizeTimer.Start();
                }
                else {
                    MovingDirection = MovingDirectionEnum.Minimize;
                    resizeTimer.Start();
                }
            }
        }

        /// <summary>
        /// Sets the height in one step, then tells the container so it can relayout; while
        /// minimized it only records LastHeight.
        /// </summary>
        protected void ResizeComponentToNoAnim(int NewHeight) {
            if (Height == NewHeight)
                return;

            if (bClosed) {
                LastHeight = NewHeight;
            }
            else {
                Height = NewHeight;
                ComponentResize();
            }
        }

        /// <summary>
        /// Each height change is reported to the container by tag, except when there is no parent
        /// or the control is in the designer.
        /// </summary>
        protected void ComponentResize() {
            if (!CheckNullParent())
                return;

            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).ComponentResize(Tag);
        }

        protected void ComponentPrefs() {
            if (!CheckNullParent())
                return;

            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).ComponentPrefs(Tag);
        }

        /// <summary>
        /// HaltAutoHide and ResumeAutoHide forward to the container under the same null-parent and
        /// designer checks.
        /// </summary>
        protected void HaltAutoHide() {
            if (!CheckNullParent())
                return;

            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).HaltAutoHide();
        }

        protected void ResumeAutoHide() {
            if (!CheckNullParent())
                return;

            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).ResumeAutoHide();
        }
        #endregion
        #region Private Stuffs
        /// <summary>
        /// Wires the paint and mouse handlers; Dispose removes the same handlers.
        /// </summary>
        private void InitializeComponent() {
            this.Name = "ComponentControl";
            this.Paint += new PaintEventHandler(ComponentControl_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ComponentControl_MouseDown);
        }


        /// <summary>
        /// Designer mode ignores the mouse entirely, so no drag can start and no menu opens there.
        /// </summary>
        private void ComponentControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (bSuppressContainerCalls)
                return;

            // A drag is measured from here.
            ptLastDown = new Point(e.X, e.Y);
            // The menu opens at the click point and only once CreateComponentMenu has built it.
            if (e.Button == MouseButtons.Right && thisComponentMenu != null) {
                try {
                    thisComponentMenu.Show(this, new Point(e.X, e.Y));
                }
                catch (NullReferenceException) {
                    thisComponentMenu.Show(this, new Point(e.X, e.Y));
                }
                catch (ArgumentException) {
                    MessageBox.Show("Cannot show the context menu.", "Unknown Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void PaintControlV2(object sender, PaintEventArgs e) {
            // A zero width or height would make the Bitmap constructor throw, so nothing is drawn
            // in that case.
            if (Width == 0 | Height == 0)
                return;

            // Everything is drawn to an off-screen bitmap and then copied to the control in one
            // call. The bitmap and the drawing tools are released when the paint ends.
            using (Bitmap bmpPrintBuffer = new Bitmap(Width, Height))
            using (Graphics grpPrintBuffer = Graphics.FromImage(bmpPrintBuffer))
            using (SolidBrush sbTextBrush = new SolidBrush(v2colTextColor))
            using (SolidBrush sbTitleBrush = new SolidBrush(v2colTitleColor))
            using (Pen penOutlineColor = new Pen(v2colTextColor)) {
                // Without a title bar bitmap the paint ends before the buffer is copied, leaving
                // the control unpainted for this pass.
                try {
                    grpPrintBuffer.DrawImage(v2bmpComponentTitleBar, // Component Header in general
                        0, 0, Width, v2bmpComponentTitleBar.Height);
                } catch (NullReferenceException) {
                    return;
                } catch (InvalidOperationException) {
                    return;
                }

                // A null background bitmap throws NullReferenceException from the loop condition;
                // it is not caught here and reaches ComponentControl_Paint, which turns it into a
                // DashboardThemeException.
                try {
                    // The tiles start just below the title bar and step by the background bitmap's
                    // height, each one drawn at that height and stretched to the full width.
                    // The loop runs one step past Height so the bottom edge is covered. For example,
                    // with a 20 px title bar, 10 px tiles and Height 45, tiles are drawn at 20, 30, 40
                    // and 50.
                    for (int i = v2bmpComponentTitleBar.Height; i < Height + v2bmpComponentBackground.Height; i += v2bmpComponentBackground.Height) {
                        grpPrintBuffer.DrawImage(v2bmpComponentBackground,
                            0, i, Width, v2bmpComponentBackground.Height);
                    }
                }
                catch (InvalidOperationException) { // The background bmp is gone!
                }

                // The title starts 24 px from the left, after the 16 px icon drawn at x 4.
                grpPrintBuffer.DrawString(strTitle, ComponentFont, sbTitleBrush, 24, 2);

                // Only draw an icon if one is set
                if (alIcons.Count == 0) {
                    // The attributes are read only while no icon has been cached, so a class
                    // without ComponentIconAttribute re-reads them on every paint. With several
                    // icon attributes, all values are added but iconFormat is taken from the last
                    // one.
                    object[] att = GetType().GetCustomAttributes(false);

                    if (att != null) {
                        foreach (object cAtrib in att) {
                            if (cAtrib is ComponentIconAttribute) {
                                alIcons.Add(((ComponentIconAttribute)cAtrib).Value);
                                iconFormat = ((ComponentIconAttribute)cAtrib).Format;
                            }
                        }
                    }
                }

                if (alIcons.Count > 0) {
                    if (alIcons[0] is Bitmap) {
                        // Bitmap icons marked as BMP are drawn with fuchsia as the transparent
                        // color; other bitmaps and Icon values are drawn as they are, all scaled
                        // into the 16 px square at (4, 2).
                        if (iconFormat == ImageFormat.Bmp) {
                            using (ImageAttributes imageAttr = new ImageAttributes()) {
                                imageAttr.SetColorKey(Color.Fuchsia, Color.Fuchsia); 

                                grpPrintBuffer.DrawImage((alIcons[0] as Bitmap), 
                                    new Rectangle(4, 2, 16, 16),
                                    0, 0, 16, 16, GraphicsUnit.Pixel, imageAttr);
                            }
                        }
                        else {
                            grpPrintBuffer.DrawImage(alIcons[0] as Bitmap, 4, 2, 16, 16);
                        }
                    }
                    else if (alIcons[0] is Icon) {
                        grpPrintBuffer.DrawIcon(alIcons[0] as Icon,
                            new Rectangle(4, 2, 16, 16));
                    }
                }

                // The finished buffer is copied to the screen in one call, which is what keeps the
                // repaint from flickering.
                e.Graphics.DrawImage(bmpPrintBuffer, 0, 0);
            }
            return;
        }
        #endregion

        /// <summary>
        /// Public and virtual so subclasses can replace or extend the painting; any
        /// NullReferenceException that escapes PaintControlV2 is reported as a theme error.
        /// </summary>
        public virtual void ComponentControl_Paint(object sender, PaintEventArgs e) {
            try {
                PaintControlV2(sender, e);
            } catch (NullReferenceException) {
                throw new DashboardThemeException("Part of the theme is null.");
            }
        }

        #region Move Control Around
        /// <summary>
        /// While dragging, the control follows the cursor, placed 78 px to the left of it and 8 px
        /// above it; releasing the left button mid-move ends the drag without notifying the
        /// container.
        /// </summary>
        private void ComponentControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (bSuppressContainerCalls)
                return;

            if (bMoving) {
                if (e.Button == MouseButtons.Left) {
                    Left = PointToScreen(new Point(e.X, e.Y)).X - 78;
                    Top = PointToScreen(new Point(e.X, e.Y)).Y - 8;
                }
                else {
                    bMoving = false;
                }
            }
            else {
                // A drag starts when the cursor has moved more than 4 px from ptLastDown on
                // either axis, so a straight move up or down the bar starts one too.
                if (e.Button == MouseButtons.Left &&
                    (((e.X > ptLastDown.X + 4) | (e.X < ptLastDown.X - 4)) ||
                    ((e.Y > ptLastDown.Y + 4) | (e.Y < ptLastDown.Y - 4)))) {
                    ((IMainForm)Parent).ComponentDragging(Tag);

                    // Giving the window a zero parent makes it a window of the desktop, so Left
                    // and Top are then screen coordinates, which is why the cursor position is
                    // converted with PointToScreen.
                    SetParent(Convert.ToUInt32(Handle.ToInt32()), 0);
                    BringWindowToTop(Convert.ToUInt32(Handle.ToInt32()));

                    Left = PointToScreen(new Point(e.X, e.Y)).X - 78;
                    Top = PointToScreen(new Point(e.X, e.Y)).Y - 8;

                    bMoving = true;
                }
            }
        }

        [DllImport("user32.dll")]
        public static extern uint SetParent(uint nWindow, uint nParent);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(uint nWindow);

        /// <summary>
        /// On drop, the container gets the screen point where the mouse was released, and the
        /// window is put back under its parent control's window.
        /// </summary>
        private void ComponentControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (bSuppressContainerCalls)
                return;

            if (bMoving) {
                Point ptScreenLocation = PointToScreen(new Point(e.X, e.Y));
                ((IMainForm)(this.Parent)).ComponentStoppedMoving(Tag.ToString(), 
                    ptScreenLocation.X, ptScreenLocation.Y);

                // Reparenting back uses Parent.Handle, so the control's Parent must still be set
                // when the drag ends.
                SetParent(Convert.ToUInt32(Handle.ToInt32()), Convert.ToUInt32(Parent.Handle.ToInt32()));
            }

            bMoving = false;
        }
        #endregion

        #region Maximizing/Minimizing Control
        /// <summary>
        /// A click while either timer is animating is ignored, because MovingDirection is not None
        /// until that animation finishes.
        /// </summary>
        private void maxMinButton_Click(object sender, System.EventArgs e) {
            if (MovingDirection == MovingDirectionEnum.None) { // Make sure the last animation is done
                if (bClosed) {
                    MovingDirection = MovingDirectionEnum.Maximize;
                    maxMinTimer.Start();
                }
                else {
                    // The current height is saved as LastHeight before shrinking so maximize can
                    // return to it, and the control is sent behind its siblings while it shrinks.
                    SendToBack();
                    LastHeight = Height;
                    MovingDirection = MovingDirectionEnum.Minimize;
                    maxMinTimer.Start();
                }
                Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Wheel movement is forwarded to the container; base is not called, so the control's own
        /// MouseWheel event is not raised.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e) {
            if (!bSuppressContainerCalls)
                ((IMainForm)Parent).ScrollWheelMoved(e.Delta);
        }

        /// <summary>
        /// Removal is handed to the container by tag; it reads myFeature first, so MyFeature must
        /// be set before this item is clicked.
        /// </summary>
        private void ComponentControl_RemoveThisComponent(object sender, EventArgs e) {
            if (!bSuppressContainerCalls) { // Don't call if this component is included in the designer
                string strComponent = myFeature.DLLName;

                ((IMainForm)Parent).RemoveSingleComponent(nTag);
            }
        }

        /// <summary>
        /// The clicked item's current text decides the action, and SuspendComponent or
        /// ResumeComponent then flips that text.
        /// </summary>
        private void SuspendClick(object sender, EventArgs e) {
            if (((MenuItem)sender).Text == "Suspend this Component")
                SuspendComponent();
            else if (((MenuItem)sender).Text == "Resume this Component")
                ResumeComponent();
        }

        private void ShowPrefsClick(object sender, EventArgs e) {
            ShowPreferences();
        }

        /// <summary>
        /// Each tick moves the height 2 px toward the target; the last tick snaps it to the exact
        /// target, then updates state, the container and the button images.
        /// </summary>
        private void maxMinTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            if (MovingDirection == MovingDirectionEnum.Maximize) {
                // Growing from 19 to a LastHeight of 100 passes 21, 23 and so on up to 101 in 41
                // ticks, and the 42nd tick snaps it back to 100, roughly 840 ms at 20 ms per tick.
                if (Height >= LastHeight) {
                    Height = LastHeight;
                    maxMinTimer.Stop();

                    MovingDirection = MovingDirectionEnum.None;
                    bClosed = false;

                    ComponentResize();

                    Invalidate();
                    Refresh();
                    if (!bSuppressContainerCalls) {
                        ((IMainForm)Parent).ComponentResizeDone();
                        ((IMainForm)Parent).ComponentMaximized(nTag);
                    }
                    // The minimize images are set because the button's next press will minimize
                    // again.
                    maxMinButton.Images = new Bitmap[]{v2bmpMinimizeButton,
                        v2bmpMinimizeButtonHighlight, v2bmpMinimizeButtonDown };
                    ComponentMaximized();
                }
                else {
                    Height += 2;

                    ComponentResize();
                }
            }
            else if (MovingDirection == MovingDirectionEnum.Minimize) {
                // The height of 19 px is the collapsed size, which leaves only the title bar strip
                // in view.
                if (Height <= 19) {
                    Height = 19;
                    maxMinTimer.Stop();

                    MovingDirection = MovingDirectionEnum.None;
                    bClosed = true;

                    ComponentResize();

                    Invalidate();
                    Refresh();
                    if (!bSuppressContainerCalls) {
                        ((IMainForm)Parent).ComponentResizeDone();
                        ((IMainForm)Parent).ComponentMinimized(nTag);
                    }

                    maxMinButton.Images = new Bitmap[]{v2bmpMaximizeButton,
                        v2bmpMaximizeButtonHighlight, v2bmpMaximizeButtonDown };
                    ComponentMinimized();
                }
                else {
                    Height -= 2;

                    ComponentResize();
                }
            }
        }

        /// <summary>
        /// Unlike maxMinTimer, this timer does not snap to the target: the height stops at the
        /// first step that reaches or passes ResizeHeight, so going from 50 to 75 ends at 76.
        /// </summary>
        private void resizeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            // A target of -1 means ResizeComponentTo cancelled the resize, so the tick only stops
            // the timer and clears the direction.
            if (ResizeHeight == -1) {
                resizeTimer.Stop();
                MovingDirection = MovingDirectionEnum.None;
            }
            else if (MovingDirection == MovingDirectionEnum.Maximize) {
                if (Height >= ResizeHeight) {
                    ResizeHeight = -1;
                    resizeTimer.Stop();

                    MovingDirection = MovingDirectionEnum.None;
                    // The reached height becomes LastHeight, so a later minimize and maximize
                    // returns to it.
                    LastHeight = Height;
                    ComponentResize();

                    Invalidate();
                    Refresh();
                    if (!bSuppressContainerCalls)
                        ((IMainForm)Parent).ComponentResizeDone();
                }
                else {
                    Height += 2;

                    ComponentResize();
                }
            }
            else {
                if (Height <= ResizeHeight) {
                    ResizeHeight = -1;
                    resizeTimer.Stop();

                    MovingDirection = MovingDirectionEnum.None;
                    LastHeight = Height;
                    ComponentResize();

                    Invalidate();
                    Refresh();
                    if (!bSuppressContainerCalls)
                        ((IMainForm)Parent).ComponentResizeDone();
                }
                else {
                    Height -= 2;

                    ComponentResize();
                }
            }
        }

        /// <summary>
        /// These explicit members forward straight to the UserControl members, so the container can
        /// show, hide, place and size the control through IComponentInterface alone.
        /// </summary>
        void IComponentInterface.Show() {
            base.Show();
        }

        void IComponentInterface.Hide() {
            base.Hide();
        }

        void IComponentInterface.Invalidate() {
            base.Invalidate();
        }

        Control IComponentInterface.Parent {
            get {
                return base.Parent;
            }
            set {
                base.Parent = value;
            }
        }

        int IComponentInterface.Top {
            get {
                return base.Top;
            }
            set {
                base.Top = value;
            }
        }

        int IComponentInterface.Left {
            get {
                return base.Left;
            }
            set {
                base.Left = value;
            }
        }

        int IComponentInterface.Height {
            get {
                return base.Height;
            }
            set {
                base.Height = value;
            }
        }

        int IComponentInterface.Width {
            get {
                return base.Width;
            }
            set {
                base.Width = value;
            }
        }
    }

    #region Private Helpers
    ///<summary>
    /// A helper for interfacing with DLLs.
    ///</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT {
        ///<summary>
        /// The X Coords of Left.
        ///</summary>
        public Int32 left;
        ///<summary>
        /// The Y Coords of Top.
        ///</summary>
        public Int32 top;
        ///<summary>
        /// The X Coords of Right.
        ///</summary>
        public Int32 right;
        ///<summary>
        /// The Y Coords of Bottom.
        ///</summary>
        public Int32 bottom;
    }
    #endregion
}
