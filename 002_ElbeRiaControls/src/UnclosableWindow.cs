using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElbeRia.Controls
{
  /// <summary>
  /// Window that hides instead of closing; it only really closes after CloseWindow or once
  /// forceCloseGlobally is set.
  /// </summary>
  public class UnclosableWindow: Window
  {
    /// <summary>
    /// Holds at most one window per concrete type, so lookups compare exact runtime types and a
    /// subclass never matches its base.
    /// </summary>
    static List<UnclosableWindow> windowsList = new List<UnclosableWindow>();
    private bool forceClose = false;
    /// <summary>
    /// Indicates whether this application is in shutting down mode.
    /// </summary>
    public static bool forceCloseGlobally = false;

    /// <summary>
    /// Returns a window instance(singleton): if instance doesn't exist it's created. 
    /// Note: if you are going to create new instance, use the default constructor
    /// instead of this method 
    /// </summary>
    public static T Instance<T>() where T : new()
    {
      UnclosableWindow value = windowsList.Find(x => x.GetType() == typeof(T));

      if (value == null)
      {
        T t = new T();

        // The double cast compiles for any T; a T that is not an UnclosableWindow throws
        // InvalidCastException here, before it is added to the list.
        value = (UnclosableWindow)(object)t;

        windowsList.Add(value);

        return t;
      }
      else
      {
        return (T)(object)value;
      }
    }

    /// <summary>
    /// Registers a known unclosable window for using it in the whole application
    /// </summary>
    public static bool RegisterInstance(UnclosableWindow instance)
    {
      if (instance == null) 
        return false;

      Type type = instance.GetType();
      // Fails when a window of the same type is already registered, even if it is a different
      // instance.
      UnclosableWindow uw = windowsList.Find(x => x != null && x.GetType() == type);

      if (uw == null)
      {
        windowsList.Add(instance);
        return true;
      }

      return false;
    }

    public UnclosableWindow() : base()
    {
      this.Closing += new CancelEventHandler(UnclosableWindow_Closing);
    }

    protected override void OnStateChanged(EventArgs e)
    {
      // Minimizing hides the window, so it drops out of the taskbar until ShowWindow is called.
      if (WindowState == WindowState.Minimized)
      {
        this.Hide();
      }
      base.OnStateChanged(e);
    }

    void UnclosableWindow_Closing(object sender, CancelEventArgs e)
    {
      if (forceClose || forceCloseGlobally)
        return;
      HideWindow();
      // Cancelling keeps the window object alive so it can be shown again.
      e.Cancel = true;
    }

    /// <summary>
    /// Unhides and shows the window
    /// </summary>
    public void ShowWindow()
    {
      this.Show();
      // Restores from the minimized state that HideWindow leaves behind.
      this.WindowState = WindowState.Normal;
      this.Activate();
      this.Focus();
    }

    /// <summary>
    /// Hides the window without closing it
    /// </summary>
    public void HideWindow()
    {            
      try
      {
        this.Visibility = Visibility.Hidden;
      }
      catch
      {
      }

      try
      {
        WindowState = WindowState.Minimized;
      }
      catch
      {
      }
    }

    /// <summary>
    /// Close the window; Instance then creates a new one of its type
    /// </summary>
    public void CloseWindow()
    {
      // Set before Close so the Closing handler lets this close go through.
      this.forceClose = true;
      this.Close();
      windowsList.Remove(this);
    }
  }
}
