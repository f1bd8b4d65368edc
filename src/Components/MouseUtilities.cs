/*
 * Reads the cursor's screen position from user32 and converts it into coordinates relative to a
 * given WPF visual.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Interop;


namespace SharpF2.Components
{
public class MouseUtilities
{

  /// <summary>
  /// Two sequential 32-bit fields match the layout of the Win32 POINT that GetCursorPos fills
  /// through the ref argument.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  private struct Win32Point
  {
    public Int32 X;
    public Int32 Y;
  };

  [DllImport("user32.dll")]
  private static extern bool GetCursorPos(ref Win32Point pt);

  [DllImport("user32.dll")]
  private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

  public static Point GetMousePosition(Visual relativeTo)
  {
    var mousePosition = new Win32Point();
    GetCursorPos(ref mousePosition);

    // PointFromScreen maps the screen pixel position into the visual's own coordinate space.
    return relativeTo.PointFromScreen(new Point(mousePosition.X, mousePosition.Y));
  }

}

}
