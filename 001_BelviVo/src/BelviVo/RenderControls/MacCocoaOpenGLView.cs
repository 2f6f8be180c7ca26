/*
 * Hosts a map renderer in a Cocoa OpenGL view. It translates AppKit mouse, key, trackpad and drag
 * events into one shared CurrentMouseKeysStatus record and passes that record to the map control's
 * RenderLoopController with a flag naming the event kind. The map control is attached by
 * MakeCurrentInThread, which blocks until PrepareOpenGL has run; until then Reshape ignores
 * resizes, and the handlers that render expect the control to be set. Mouse moves and magnify
 * updates are throttled through the shared lasttime timestamp. Button and key releases replace the
 * record with a fresh one. The drop action for file drags is decided in DraggingEntered and
 * carried out in PerformDragOperation.
 */
using System;
using AppKit;
using CoreGraphics;
using SylaNor.Maps.World;
using LanraVia.DragDrop;
using Foundation;
using ObjCRuntime;
using Eto.Forms;
using System.IO;
using Eto.Drawing;
using BelviVo.Native;
using BelviVo.UI.DragDrop;

namespace BelviVo.RenderControls
{
	public class MacCocoaOpenGLView : NSOpenGLView, SylaNor.Maps.World.INativeMapControl {
		/// <summary>
		/// Mutable record of pointer position, buttons, keys and state. The handlers fill it in and
		/// the renderer receives this same instance until a release replaces it.
		/// </summary>
		private LanraVia.Maps.CurrentMouseKeysStatus m_currMouseKeys;
		private SylaNor.Maps.IMapControlQvx1 m_MapControl;
		/// <summary>
		/// Set by PrepareOpenGL; MakeCurrentInThread spins until it is true.
		/// </summary>
		bool boolOpenGLInitialized;

		/// <summary>
		/// Shared by every instance, so base PrepareOpenGL runs only for the first view that is
		/// prepared and later views skip it.
		/// </summary>
		static bool boolOpenGLInitializedGlobal;

		IDragDrop m_dragdrop;

		NSCursor m_currCursor;
		/// <summary>
		/// Used by both HandleMouseEvent and MagnifyWithEvent, so a magnify update and a mouse move
		/// also throttle each other.
		/// </summary>
		double lasttime;
		int counter;
		private CGRect lastframe;
		LanraVia.DragDrop.DropAction currentdropaction;
		CGPoint lastDraggingLocation;
		/// <summary>
		/// a is the drag-drop target passed to DragDropManager; b is the multisample count.
		/// </summary>
		public MacCocoaOpenGLView(IDragDrop a, int b) {
			m_currCursor = NSCursor.ArrowCursor;

			// While ThrowOnInitFailure is false, native init failures do not throw; the previous
			// value is restored after the pixel format and fields are set.
			bool current = Class.ThrowOnInitFailure;
			Class.ThrowOnInitFailure = false;
			// SampleBuffers is 1 only when a sample count is given: b=4 asks for 4 samples in one
			// buffer, and b=0 asks for no sample buffer.
			this.PixelFormat = new NSOpenGLPixelFormat(new object[]{
				NSOpenGLPixelFormatAttribute.Accelerated,
				NSOpenGLPixelFormatAttribute.NoRecovery,
				NSOpenGLPixelFormatAttribute.ColorSize, 32,
				NSOpenGLPixelFormatAttribute.DepthSize, 24,
				NSOpenGLPixelFormatAttribute.StencilSize, 8,
				NSOpenGLPixelFormatAttribute.DoubleBuffer,
				NSOpenGLPixelFormatAttribute.Multisample,
				NSOpenGLPixelFormatAttribute.Samples, b,
				NSOpenGLPixelFormatAttribute.SampleBuffers, (b==0?0:1),
				NSOpenGLPixelFormatAttribute.OpenGLProfile, NSOpenGLProfile.Version3_2Core});

			AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			m_currMouseKeys = new LanraVia.Maps.CurrentMouseKeysStatus();
			m_dragdrop = a;
			Class.ThrowOnInitFailure = current;
			// A null rect together with InVisibleRect makes the area follow the visible rect, so
			// MouseMoved keeps arriving after resizes; ActiveAlways delivers it even when the
			// window is not key.
			NSTrackingArea trackingArea = new NSTrackingArea(CGRect.Null, NSTrackingAreaOptions.MouseMoved |
			                                                 NSTrackingAreaOptions.ActiveAlways |
			                                                 NSTrackingAreaOptions.InVisibleRect,
			                                                 this, null);
			AddTrackingArea(trackingArea);
		}

		public override void PrepareOpenGL() {
			if (!boolOpenGLInitializedGlobal) {
				boolOpenGLInitializedGlobal = true;
				base.PrepareOpenGL();
			}

			// Runs on every call, even when base was skipped. SwapInterval true ties buffer swaps
			// to the display refresh.
			OpenGLContext.MakeCurrentContext();
			OpenGLContext.SwapInterval = true;

			// Releases any render thread waiting in MakeCurrentInThread.
			this.boolOpenGLInitialized = true;
		}


        public  void SetFocus()
        {
            try
            {
                // Does nothing when the view is not in a window; any exception is swallowed.
                Window?.MakeFirstResponder(this);

            }
            catch (Exception e)
            {
                ;
            }
             

        }

        public  void SetCursor(string s)
        {
            // Posted to the UI thread. The cursor is reset to the arrow first, so a missing stream
            // or an unreadable image leaves the arrow. The hotspot is the image centre, so a 32x32
            // image gets (16,16).
            Application.Instance.AsyncInvoke(() =>
            {
                try {
                    m_currCursor = NSCursor.ArrowCursor;
                    using (Stream mem = BelviVo.QvxApp.StyleFactory.GetCursorIconStream(s))
                    {
                        if (mem != null)
                        {
                            var image = NSImage.FromStream(mem);
                            if (image != null)
                            {
                                m_currCursor = new NSCursor(image, new CGPoint(image.Size.Width / 2f, image.Size.Height / 2f));
                            }
                        }
                    }
                    // Invalidating makes AppKit call ResetCursorRects, which installs
                    // m_currCursor.
                    Window?.InvalidateCursorRectsForView(this);
                } catch (Exception e) {
                    ;
                }
                       
                        
                
            });
        }
        
        
        public override void ResetCursorRects()
        {
            base.ResetCursorRects();
            AddCursorRect(Bounds, m_currCursor);
        }
		public void DoneRender()
		{		
			// Presents the back buffer of the double-buffered format once the map control has
			// drawn a frame.
			OpenGLContext.FlushBuffer();
		}
			
		public void CleanUp()
		{
		}
		
		/// <summary>
		/// Called from the render thread. It stores the control, polls every 5 ms until
		/// PrepareOpenGL has set the flag, then makes the context current on the calling thread. If
		/// the view is never prepared, it waits forever.
		/// </summary>
		public void MakeCurrentInThread(SylaNor.Maps.IMapControlQvx1 parent)
		{	
			m_MapControl = parent;
			while (!boolOpenGLInitialized) {
				System.Threading.Thread.Sleep (5);
			}
       		OpenGLContext.MakeCurrentContext();
		}


		public override bool AcceptsFirstResponder() {			
			return true;			
		}

		public override bool CanBecomeKeyView {
			get {
				return true;
			}
		}

		public override bool AcceptsFirstMouse(NSEvent theEvent) {
			// to receive first mouse event when window is not focused
			return true;
		}
        public override void KeyDown(NSEvent theEvent)
        {
            Console.WriteLine("MacOpenGLView::KeyDown:" + theEvent);
            var charspressed = theEvent.Characters;
            var charspressed2 = theEvent.CharactersIgnoringModifiers;

            // Each branch maps one or more Mac key codes to a single slot in keys, as the trailing
            // comments label them. Only one slot is set per event; an unlisted key sets no slot
            // but still sends a key event.
            if (theEvent.KeyCode == 30 || theEvent.KeyCode == 24 || theEvent.KeyCode == 69)
            {
                m_currMouseKeys.keys[107] = true; // +
            }
            else if (theEvent.KeyCode == 44 || theEvent.KeyCode == 27 || theEvent.KeyCode == 78)
            {
                m_currMouseKeys.keys[109] = true; // -
            }
            else if (theEvent.KeyCode == 126)
            {
                m_currMouseKeys.keys[38] = true; // up arrow
            }
            else if (theEvent.KeyCode == 125)
            {
                m_currMouseKeys.keys[40] = true; // down arrow
            }
            else if (theEvent.KeyCode == 124)
            {
                m_currMouseKeys.keys[39] = true; // right arrow
            }
            else if (theEvent.KeyCode == 123)
            {
                m_currMouseKeys.keys[37] = true; // left arrow
            }

            else if (theEvent.KeyCode == 18 || theEvent.KeyCode == 83)
            { // 1
                m_currMouseKeys.keys[49] = true; // 1
            }
            else if (theEvent.KeyCode == 19 || theEvent.KeyCode == 84)
            { // 2
                m_currMouseKeys.keys[50] = true;
            }
            else if (theEvent.KeyCode == 20 || theEvent.KeyCode == 85)
            {
                m_currMouseKeys.keys[51] = true;
            } // 3
            else if (theEvent.KeyCode == 21 || theEvent.KeyCode == 86)
            {
                m_currMouseKeys.keys[52] = true;
            } // 4
            else if (theEvent.KeyCode == 23 || theEvent.KeyCode == 87)
            {
                m_currMouseKeys.keys[53] = true;
            } // 5
            else if (theEvent.KeyCode == 22 || theEvent.KeyCode == 88)
            {
                m_currMouseKeys.keys[54] = true;
            } // 6
            else if (theEvent.KeyCode == 12)
            {
                m_currMouseKeys.keys[81] = true; // q
            }
            else if (theEvent.KeyCode == 45)
            {
                m_currMouseKeys.keys[78] = true; // n
            }
            else if (theEvent.KeyCode == 35)
            {
                m_currMouseKeys.keys[80] = true; // p
            }
            else if (theEvent.KeyCode == 53)
            {
                m_currMouseKeys.keys[27] = true; // escape
            }

            // The whole record is sent with keypressed true. KeyUp sends it with false and then
            // replaces it, which clears the key slots.
            m_currMouseKeys.keypressed = true;
            InvokeKeyRenderer();
        }

        public override void KeyUp(NSEvent theEvent)
        {
            Console.WriteLine("MacOpenGLView::KeyUp:" + theEvent);
            m_currMouseKeys.keypressed = false;
            InvokeKeyRenderer();
            // The fresh record also drops any button and position state set by the mouse handlers.
            m_currMouseKeys = new LanraVia.Maps.CurrentMouseKeysStatus(); // reset
        }

        private bool IsControlPressed(NSEvent theEvent)
        {
            return theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask);
        }

        private bool IsMouseScrollWheel(NSEvent theEvent)
        {
            // The device is recognised only by this suffix of its DeviceID text; any other device
            // counts as not being a wheel.
            if (theEvent.DeviceID.ToString().EndsWith("82037900000000"))
            {
                return true;
            }
            return false;
        }

        public override CGRect Frame { get=>base.Frame;
            set {
                base.Frame = value;
                
            }
        }
        public override void Reshape()
        {
            base.Reshape();
			// Resize is sent once per distinct non-zero frame, only after a map control is
			// attached and not during live resize.
			if (InLiveResize) {
				return;
			}
            
			if (m_MapControl == null) {
				return;
			}

            if (Frame.Width == 0)
            {
				return;
			}
			if (lastframe == Frame) {
				return;
			}
			lastframe = Frame;
            m_MapControl.RenderLoopController(SylaNor.Maps.World.eRenderLoopFlags.Resize);
        }
        public override bool WantsBestResolutionOpenGLSurface
		{
			get
			{ var a = base.WantsBestResolutionOpenGLSurface;

				// Always returns false, whatever base reports; the setter still passes the value
				// to base.
				return false; }
			set
			{ base.WantsBestResolutionOpenGLSurface = value; }
		}
        
		public LanraVia.Primitives.Size<int> ViewportSize
        {
            get
            {
                // Frame is in points and is truncated to int, so a width of 800.7 becomes 800.
                return new LanraVia.Primitives.Size<int>((int)Frame.Width, (int)Frame.Height);
            }
        }
        public override void DrawRect(CGRect dirtyRect)
		{
            // No drawing happens here; frames come from the map control and are shown by
            // DoneRender.
            ;
		}
        private void InvokeRenderer() {
            // Mouse renders are sent only for points inside the view; the point is in view
            // coordinates and compared against Bounds, which is in view coordinates too.
            if (this.Bounds.Contains(m_currMouseKeys.x, m_currMouseKeys.y))
            {
                m_MapControl.RenderLoopController(SylaNor.Maps.World.eRenderLoopFlags.MouseEvent, m_currMouseKeys);
            }
           

		}
        private void InvokeKeyRenderer() {
            m_MapControl.RenderLoopController(SylaNor.Maps.World.eRenderLoopFlags.KeyEvent, m_currMouseKeys);
        }
        public override void MouseDown(NSEvent theEvent) {
			Console.WriteLine("MacOpenGLView::MouseDown:" + theEvent);
			interpret_point(theEvent.LocationInWindow);
			// Mouse down sends nothing to the renderer; the state is held until a drag or a
			// release.
			m_currMouseKeys.PutPrev();
			m_currMouseKeys.button1 = true;
			m_currMouseKeys.button2 = false;
			// A control-click is reported as MouseDown_Control, which RightMouseDown always uses.
			m_currMouseKeys.state = IsControlPressed(theEvent) ? LanraVia.Maps.eMouseStatus.MouseDown_Control : LanraVia.Maps.eMouseStatus.MouseDown;
			
			m_currMouseKeys.dragdirection = LanraVia.Maps.eMouseStatus.Null;
        }
        public override void RightMouseDown(NSEvent theEvent) {
            Console.WriteLine("MacOpenGLView::RightMouseDown:" + theEvent);

            interpret_point(theEvent.LocationInWindow);
            m_currMouseKeys.PutPrev();
            m_currMouseKeys.button1 = false;
            m_currMouseKeys.button2 = true;
            m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.MouseDown_Control;
            m_currMouseKeys.dragdirection = LanraVia.Maps.eMouseStatus.Null;
        }

		public override void MouseUp(NSEvent theEvent) {
			Console.WriteLine ("MacOpenGLView::MouseUp:" + theEvent);
			// A release after a drag sends nothing more. Otherwise one MouseUp is rendered at the
			// last point set by interpret_point, since this handler does not read the event
			// location.
			if (m_currMouseKeys.state != LanraVia.Maps.eMouseStatus.Dragged)
			{
				m_currMouseKeys.state = IsControlPressed(theEvent) ? LanraVia.Maps.eMouseStatus.MouseUp_Control : LanraVia.Maps.eMouseStatus.MouseUp;
				InvokeRenderer();
			}

			// reset
			m_currMouseKeys = new LanraVia.Maps.CurrentMouseKeysStatus();

		}
        public override void RightMouseUp(NSEvent theEvent) {
            Console.WriteLine("MacOpenGLView::RightMouseUp:" + theEvent);
            if (m_currMouseKeys.state != LanraVia.Maps.eMouseStatus.Dragged)
            {
                m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.MouseUp_Control; 
                InvokeRenderer();
            }

            // reset
            m_currMouseKeys = new LanraVia.Maps.CurrentMouseKeysStatus();
        }
        public override void MouseDragged(NSEvent theEvent) {
			HandleMouseEvent(theEvent);

		}

		public override void MagnifyWithEvent(NSEvent theEvent) {
			Console.WriteLine ("MacOpenGLView::MagnifyWithEvent:" + theEvent);

			// Began only marks the state. Changed zooms around the view centre with DeltaZ scaled
			// by 0.1, so a DeltaZ of 20 gives 2 wheelclicks. Ended resets the record.
			if (theEvent.Phase == NSEventPhase.Began) {
				m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.MagnifyBegin;
				return;
			}

			else if (theEvent.Phase == NSEventPhase.Changed) {
				
			
				m_currMouseKeys.x = ViewportSize.Width / 2;
				m_currMouseKeys.y = ViewportSize.Height / 2;
				m_currMouseKeys.wheelclicks = (double)theEvent.DeltaZ * 0.1;

				// zeit mit n buffer unnötige stops minimieren
				var currtime =  theEvent.Timestamp;
				// Updates within 0.1 s of the last render are dropped; the next accepted update
				// overwrites wheelclicks and does not add to it.
				if (currtime - lasttime < 0.1) {
					return;
				}
				lasttime = currtime;
				InvokeRenderer();
				return;
			}
			else if (theEvent.Phase == NSEventPhase.Ended) {
				m_currMouseKeys.Reset();
				return;
			}
		}
	



		

		public override void RightMouseDragged(NSEvent theEvent) {
			HandleMouseEvent(theEvent);
		}
		
		public override void MouseMoved(NSEvent theEvent) {

			HandleMouseEvent(theEvent);
		}

        private void HandleMouseEvent(NSEvent d) {

            // immer max. alle 50ms ausführen
            var curtime = d.Timestamp;
            // At most one event is processed per 50 ms. Skipped events are not replayed, but the
            // next processed one reads the current location.
            if (curtime - lasttime < 0.05)
            {
                return;
            }
            lasttime = curtime;
            interpret_point(d.LocationInWindow);

          
            // Buttons are set by MouseDown, RightMouseDown or a scroll Began, so moving with any
            // of them set is reported as Dragged.
            if (m_currMouseKeys.button1 || m_currMouseKeys.button2)
            {
                m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.Dragged;
            }
            else
            {
                m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.Move;
            }
            
            InvokeRenderer();


        }

        public override void ScrollWheel(NSEvent theEvent) {

			
			// Post-increment: the record gets the old value, then the counter grows.
			m_currMouseKeys.counter = counter++;
			var iscontrol = IsControlPressed(theEvent);
            var is_mouse_scrollwheel = IsMouseScrollWheel(theEvent);
            // Zoom runs for events with no phase and no momentum phase, for any control-modified
            // scroll, and for any device not matched by IsMouseScrollWheel. The pan branch is
            // reached only for a matched device that reports a phase with control up.
            if ((theEvent.Phase == NSEventPhase.None && theEvent.MomentumPhase == NSEventPhase.None) || iscontrol || !is_mouse_scrollwheel)
            {
                // mousewheel
                if (theEvent.DeltaY != 0)
                {
                    var zoomfaktor = iscontrol ? 0.1 : 0.1;

                    interpret_point(theEvent.LocationInWindow);
                    // For example, a DeltaY of 3 gives 0.3 wheelclicks, zooming at the pointer; a
                    // DeltaY of 0 sends nothing.
                    m_currMouseKeys.wheelclicks = (double)theEvent.DeltaY * zoomfaktor;
                    m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.MouseWheel;
                    InvokeRenderer();
                    return;
                }


            }
            else
            {
                if (theEvent.Phase == NSEventPhase.Began)
                {
                    m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.ScrollBegin;
                    // Later MouseMoved events during the gesture are therefore reported as
                    // Dragged.
                    m_currMouseKeys.button1 = true; // wegen dragdirection bestimmen

                    return;
                }
                else if (theEvent.Phase == NSEventPhase.Changed)
                {
                    var faktor = 2.5;
                    // The pan is centred on the view. Deltas are scaled by 2.5 and truncated, so
                    // 1.3 gives 3 and 0.3 gives 0; when both axes truncate to 0, nothing is sent.
                    m_currMouseKeys.x = ViewportSize.Width / 2;
                    m_currMouseKeys.y = ViewportSize.Height / 2;
                    m_currMouseKeys.deltax = (int)(theEvent.DeltaX * faktor);
                    m_currMouseKeys.deltay = (int)(theEvent.DeltaY * faktor);
            if (m_currMouseKeys.deltax!=0 || m_currMouseKeys.deltay!=0)
            {				
					    InvokeRenderer();
                        return;
            }
				}
                else if (theEvent.Phase == NSEventPhase.Ended)
                {
                    m_currMouseKeys.Reset();
                    return;
                }
            }
            } 


        private void interpret_point(CGPoint a) {

            var p1 = new CGPoint(a.X, a.Y);
            // A null source view converts window coordinates into this view's coordinates;
            // fractions are truncated when stored.
            var p = ConvertPointFromView(p1, null);
            m_currMouseKeys.x = (int)p.X;
            m_currMouseKeys.y = (int)(p.Y);
        }

     

		
		public override void ViewDidMoveToSuperview()
		{
			base.ViewDidMoveToSuperview ();
			// drag and drop support
			RegisterForDraggedTypes(new string[] { (string)NSPasteboard.NSFilenamesType, (string)NSPasteboard.NSStringType});	

		}

		public override NSDragOperation DraggingEntered(NSDraggingInfo sender) {

			string[] filenames = null;
			// Only file names are collected; a drag without them passes null filenames.
			var filenameList = sender.DraggingPasteboard.GetPropertyListForType((string)NSPasteboard.NSFilenamesType) as NSArray;
			if (filenameList != null) {
				filenames = new string[(int)filenameList.Count];
				for (uint i = 0; i < filenameList.Count; i++) {
					var filename = ObjCRuntime.Runtime.GetNSObject<NSString>(filenameList.ValueAt(i));
					filenames[(int)i] = (string)filename;
					Console.WriteLine("MacOpenGLView::DraggingEntered: {0}", filename);
				}
			}

			int mousex;
			// Copy is the proposed action. The chosen action is kept until PerformDragOperation
			// runs.
			currentdropaction = DragDropManager.GetDropAction(m_dragdrop, filenames, DropAction.Copy, null, out mousex);
           
            

			
			// The returned operation sets the drag feedback. Move stays Move, Copy and Link show
			// as Link, Ask and Private show as Copy, and anything else is refused.
			switch (currentdropaction) {
				case DropAction.Move:
					return NSDragOperation.Move;
				case DropAction.Copy:
				case DropAction.Link:
					return NSDragOperation.Link;
				case DropAction.Ask:
				case DropAction.Private:
					return NSDragOperation.Copy;					

				default:
					return NSDragOperation.None;
			}
		}

		public override bool PerformDragOperation(NSDraggingInfo sender) {

            // Executes the action decided at entry, with -1 as the position, then clears it to
            // None; the drop is always reported as accepted.
            DragDropManager.ExecuteDrop(m_dragdrop, currentdropaction, -1);
			currentdropaction = LanraVia.DragDrop.DropAction.None;

           


			return true;
		}

		public override NSDragOperation DraggingUpdated(NSDraggingInfo sender)
        {         
           // A position is sent only when it changed, as a Move event, so the map tracks the
           // pointer during the drag.
           if (lastDraggingLocation!= sender.DraggingLocation)
            {
                lastDraggingLocation = sender.DraggingLocation;
                interpret_point(sender.DraggingLocation);
                m_currMouseKeys.state = LanraVia.Maps.eMouseStatus.Move;
                InvokeRenderer();

            }

            return base.DraggingUpdated(sender);
        }


        

    }
}
