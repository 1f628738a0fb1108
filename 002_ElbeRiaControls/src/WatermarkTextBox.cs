/*
 * Extends TextBox with a string WatermarkText dependency property, which each constructor sets,
 * the parameterless one to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeRia.Controls
{
  public class WatermarkTextBox: TextBox
  {
    public WatermarkTextBox(): this(_defaultWatermark)
    {
    }

    public WatermarkTextBox(string watermark)
    {
      WatermarkText = watermark;
    }

    #region WatermarkText dependency property

    /// <summary>
    /// Defaults to an empty string, so the parameterless constructor leaves the value unchanged and
    /// OnWatermarkTextChanged is not raised for it.
    /// </summary>
    public static readonly DependencyProperty WatermarkTextProperty =
      DependencyProperty.Register("WatermarkText", typeof(string), typeof(WatermarkTextBox),
      new UIPropertyMetadata(string.Empty, OnWatermarkTextChanged));

    public string WatermarkText
    {
      get { return (string)GetValue(WatermarkTextProperty); }
      set { SetValue(WatermarkTextProperty, value); }
    }
    #endregion

    const string _defaultWatermark = "";

    public static void OnWatermarkTextChanged(DependencyObject box, DependencyPropertyChangedEventArgs  e)
    {
    }
  }
}
