/*
 * Defines the two-way contract between the container and component panels. The container sets
 * position, theme bitmaps, colours and flags on each IComponentInterface and drives its life
 * through InitializeControl, ComponentInstalled, suspend/resume, minimize/maximize and
 * ClosingComponent. A panel calls back through IMainForm using its int Tag to identify itself.
 * Panels talk to each other only by sending a ComponentMessage to the container's RelayMessage,
 * which returns a ComponentMessageResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components
{
	/// <summary>
	/// What the host's container calls on every component panel. The host finds components by
	/// this interface's full name.
	/// </summary>
	public interface IComponentInterface : IDisposable
	{
		bool Closed { get; set; }
		int LastHeight { get; set; }
		string ComponentTitle { get; set; }
		InstalledFeature MyFeature { get; set; }
		int Tag { get; set; }
		string ScreenSide { get; set; }
		string BrowserLocation { get; set; }
		bool IsDesigning { set; }
		/// <summary>
		/// The set-only members are pushed by the container, and a component cannot read them back
		/// through this interface.
		/// </summary>
		string PinLocation { set; }
		bool AllowPinning { set; }
		bool BeingDragged { get; }

		/// <summary>
		/// These match the signatures of System.Windows.Forms.Control members, so a panel that
		/// derives from Control satisfies them without writing them.
		/// </summary>
		Control Parent { get; set; }
		int Top { get; set; }
		int Left { get; set; }
		int Height { get; set; }
		int Width { get; set; }
		void Show();
		void Hide();
		void Invalidate();

		/// <summary>
		/// Theme images are only ever pushed in. Each button has normal, pressed and highlighted
		/// forms.
		/// </summary>
		Bitmap V2BmpComponentBackground { set; }
		Bitmap V2BmpComponentTitleBar { set; }
		Bitmap V2BmpMinimizeButton { set; }
		Bitmap V2BmpMinimizeButtonDown { set; }
		Bitmap V2BmpMinimizeButtonHighlight { set; }
		Bitmap V2BmpMaximizeButton { set; }
		Bitmap V2BmpMaximizeButtonDown { set; }
		Bitmap V2BmpMaximizeButtonHighlight { set; }
		Color ComponentTextColor { get; set; }
		Color ComponentTitleColor { get; set; }
		Color ComponentTextHighlight { get; set; }
		Font ComponentFont { get; set; }

		void InitializeControl();
		void CreateComponentMenu();
		void CheckThemeElements();
		void ComponentInstalled();
		void ClosingComponent();
		void SwitchingSide();
		void SuspendComponent();
		void ResumeComponent();
		void ComponentMinimized();
		void ComponentMaximized();
		/// <summary>
		/// The result tells the sender whether the message was handled, not implemented, refused in
		/// design view, or failed.
		/// </summary>
		ComponentMessageResult ReceiveMessage(string ComponentClass, ComponentMessage Message);
	}

	/// <summary>
	/// What a component panel calls on the container that holds it.
	/// </summary>
	public interface IMainForm
	{
		int GetMyLocation(int Tag);
		void PinComponent(object objComponent, string strLocation);
		void UnpinComponent(object objComponent);
		void RemoveSingleComponent(int Tag);
		void ComponentDragging(int Tag);
		bool ComponentStoppedMoving(string strTag, int nLeft, int nTop);
		void ScrollWheelMoved(int nDelta);
		void ComponentResize(int nComponent);
		void ComponentResizeDone();
		void ComponentMaximized(int Tag);
		void ComponentMinimized(int Tag);
		void ComponentPrefs(int nComponent);
		void HaltAutoHide();
		void ResumeAutoHide();
		int FindComponent(string ComponentClass);
		/// <summary>
		/// nSender and nTag identify the sending and the target component.
		/// </summary>
		ComponentMessageResult RelayMessage(int nSender, int nTag, ComponentMessage message);
		void ContainerMessage(string Message);
		void ContainerMessage(string Message, string Param1);
		void ContainerMessage(string Message, string Param1, string Param2);
		/// <summary>
		/// These overloads differ only in how many string parameters they carry, from none up to
		/// three.
		/// </summary>
		void ContainerMessage(string Message, string Param1, string Param2, string Param3);
	}

	/// <summary>
	/// A message one component sends another through the container.
	/// </summary>
	public class ComponentMessage
	{
		public string Message;
		/// <summary>
		/// Data is untyped, so sender and receiver must agree on its type for a given Message.
		/// </summary>
		public object Data;

		public ComponentMessage(string strMessage, object objData)
		{
			Message = strMessage;
			Data = objData;
		}
	}

	public enum ComponentMessageResult
	{
		MessageReceived,
		NotImplemented,
		ComponentInDesignView,
		MESSAGE_FAILED
	}
}
