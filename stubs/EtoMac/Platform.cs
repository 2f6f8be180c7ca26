// Stands in for Eto's Mac platform (Eto.Platform.Mac64, which no registry serves here): a headless
// platform. Every Eto widget gets a handler that keeps the values set on it (a HandlerProxy per
// handler interface); the handlers in Eto.Mac.Forms and Eto.Mac.Drawing do the work some need.
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Eto.Mac.Drawing;
using Eto.Mac.Forms;

namespace Eto.Mac
{
	public class Platform : Eto.Platform
	{
		public override string ID => "mac64";

		public override bool IsMac => true;

		public override bool IsDesktop => true;

		public Platform()
		{
			// Unlike Eto's Mac platform, which registers AppKit handlers for the widgets it
			// supports, this stub registers a value-keeping proxy for every public, non-generic
			// interface in Eto's assembly whose name ends in "Handler".
			var interfaces = typeof(Eto.Platform).Assembly.GetTypes()
				.Where(t => t.IsInterface && (t.IsPublic || t.IsNestedPublic) && !t.IsGenericType && t.Name.EndsWith("Handler", StringComparison.Ordinal));
			foreach (var type in interfaces)
			{
				var handlerType = type;
				Add(handlerType, () => HandlerProxy.Create(handlerType, BehaviourFor(handlerType)));
			}
			Add<Bitmap.IHandler>(() => new BitmapHandler());
			OpenGL.GLFramework.Load();
		}

		static WidgetHandler BehaviourFor(Type type)
		{
			if (type == typeof(Application.IHandler))
				return new ApplicationHandler();
			if (typeof(Window.IHandler).IsAssignableFrom(type))
				return new WindowHandler();
			if (typeof(Grid.IHandler).IsAssignableFrom(type))
				return new GridHandler();
			if (type == typeof(TabControl.IHandler))
				return new TabControlHandler();
			if (type == typeof(Slider.IHandler) || type == typeof(ProgressBar.IHandler))
				return new SliderHandler();
			if (type == typeof(NumericStepper.IHandler))
				return new NumericStepperHandler();
			if (type == typeof(TextArea.IHandler))
				return new TextAreaHandler();
			if (type == typeof(NativeControlHost.IHandler))
				return new NativeControlHostHandler();
			if (typeof(Control.IHandler).IsAssignableFrom(type))
				return new ControlHandler();
			if (type == typeof(ContextMenu.IHandler))
				return new ContextMenuHandler();
			if (type == typeof(MenuBar.IHandler))
				return new MenuBarHandler();
			if (type == typeof(UITimer.IHandler))
				return new UITimerHandler();
			if (type == typeof(MessageBox.IHandler))
				return new MessageBoxHandler();
			if (typeof(CommonDialog.IHandler).IsAssignableFrom(type) || type == typeof(AboutDialog.IHandler))
				return new CommonDialogHandler();
			if (type == typeof(Clipboard.IHandler))
				return new ClipboardHandler();
			if (type == typeof(DataObject.IHandler))
				return new DataObjectHandler();
			if (type == typeof(Screen.IScreensHandler))
				return new ScreensHandler();
			if (type == typeof(Font.IHandler))
				return new FontHandler();
			if (type == typeof(FontFamily.IHandler))
				return new FontFamilyHandler();
			if (type == typeof(Graphics.IHandler))
				return new GraphicsHandler();
			return new WidgetHandler();
		}
	}
}
