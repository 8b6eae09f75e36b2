/*
 * A button whose mouse enter, leave, press and release are forwarded to caller-supplied callbacks,
 * with the pressed look driven through the base class's isDown and setBtnState. The static create
 * builds the button, stores the callbacks and runs it on a parent canvas, and clear detaches the
 * four handlers that RegisterMouseEventHandlers attached. Exceptions in the handlers are logged
 * through CLog and not rethrown.
 */
namespace dalnetix.UI
{
	using System;
	using System.Windows.Input;
	using System.Windows.Controls;

	public sealed class CCustomButton : CButton
	{
		private Action<MouseEventArgs > onEnter;
		private Action<MouseEventArgs > onLeave;
		private Action<MouseButtonEventArgs > onPress;
		private Action<MouseButtonEventArgs > onRelease;

		public CCustomButton(CButtonData data) : base(data)
		{
		}

		public static CCustomButton create(CButtonData data, Canvas parent, Action<MouseButtonEventArgs > onPress, Action<MouseButtonEventArgs > onRelease)
		{
			return create(data, parent, null, null, onPress, onRelease);
		}

		/// <summary>
		/// Returns null and builds nothing when data is null; any callback may be null and is then
		/// skipped.
		/// </summary>
		public static CCustomButton create(CButtonData data, Canvas parent, Action<MouseEventArgs > onEnter, Action<MouseEventArgs > onLeave, Action<MouseButtonEventArgs > onPress, Action<MouseButtonEventArgs > onRelease)
		{
			if (data != null)
			{
				CCustomButton button = new CCustomButton(data);
				button.run(parent, onEnter, onLeave, onPress, onRelease);

				return button;
			}

			return null;
		}

		public void run(Canvas parent, Action<MouseEventArgs > onEnter, Action<MouseEventArgs > onLeave, Action<MouseButtonEventArgs > onPress, Action<MouseButtonEventArgs > onRelease)
		{
			// The callbacks are stored before base.run so that they are in place once the button
			// runs.
			this.onEnter = onEnter;
			this.onLeave = onLeave;
			this.onPress = onPress;
			this.onRelease = onRelease;

			base.run(parent);
		}

		public override void clear()
		{
			try
			{
				MouseLeave -= OnMouseLeave;
				MouseEnter -= OnMouseEnter;
				MouseLeftButtonDown -= OnMouseLeftButtonDown;
				MouseLeftButtonUp -= OnMouseLeftButtonUp;
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
			finally
			{
				// This is in finally so the base cleanup runs even when removing a handler throws.
				base.clear();
			}
		}

		protected override void RegisterMouseEventHandlers()
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			MouseLeftButtonDown += OnMouseLeftButtonDown;
			MouseLeftButtonUp += OnMouseLeftButtonUp;
		}

		private void OnMouseEnter(object sender, MouseEventArgs args)
		{
			try
			{
				args.Handled = true;

				// Re-entering with the left button still held while active counts as pressing
				// again, so a press dragged out and back in regains the pressed look.
				if (isActive && args.LeftButton == MouseButtonState.Pressed)
				{
					isDown = true;
					setBtnState();

					if (onEnter != null)
						onEnter(args);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		private void OnMouseLeave(object sender, MouseEventArgs args)
		{
			try
			{
				// Leaving clears isDown, so a release after leaving calls onRelease only if the
				// pointer came back in with the button held.
				if (isDown)
				{
					isDown = false;
					setBtnState();

					if (onLeave != null)
						onLeave(args);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
		{
			try
			{
				args.Handled = true;

				if (isDown)
				{
					isDown = false;
					setBtnState();

					if (onRelease != null)
						onRelease(args);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			try
			{
				args.Handled = true;

				if (isActive)
				{
					isDown = true;
					setBtnState();

					if (onPress != null)
						onPress(args);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}
	}
}
