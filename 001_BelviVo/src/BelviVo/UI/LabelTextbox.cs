using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;

namespace BelviVo.UI
{
  /// <summary>
  /// A textbox with a preceding label.
  /// </summary>
  public class LabelTextbox : StackLayout
  {
    private Label _label;
    private TextControl _textBox;
    /// <summary>
    /// Set while text is changed in code, so OnNewValue, Enter and Esc handlers only react to user
    /// input.
    /// </summary>
    private bool _noevent;

    /// <summary>
    /// Changed by user only
    /// </summary>
    public event ValueChangedDelegate OnNewValue;

    /// <summary>
    /// Enter pressed in single line textbox
    /// </summary>
    public event EnterPressedDelegate OnEnterPressed;

    /// <summary>
    /// Esc pressed by user
    /// </summary>
    public event EnterPressedDelegate OnEscPressed;

    /// <summary>
    /// Delegate for Enter key pressed
    /// </summary>
    public delegate void EnterPressedDelegate(TextControl sender);

    /// <summary>
    /// Delegate for changed value
    /// </summary>
    public delegate void ValueChangedDelegate(TextControl sender);

    /// <summary>
    /// Text for textbox
    /// </summary>
    public string Text
    {
      get { return _textBox.Text; }
      set { _textBox.Text = value; }
    }

    /// <summary>
    /// Sets is control writable (ReadOnly=!value).
    /// </summary>
    public bool Writable
    {
      set
      {
        if (_textBox is TextArea)
          (_textBox as TextArea).ReadOnly = !value;
        else if (_textBox is TextBox)
          (_textBox as TextBox).ReadOnly = !value;
      }
    }

    /// <summary>
    /// Selected text in Textbox<br/>
    /// TextArea only
    /// </summary>
    public string SelectedText
    {
      get { return (_textBox as TextArea)?.SelectedText; }
      // Only a multiline box is a TextArea; on a single-line box this setter throws.
      set { (_textBox as TextArea).SelectedText = value; }
    }

    /// <summary>
    /// Writable textbox with a preceding label.
    /// </summary>
    /// 
    /// <param name="label">The label text before the textbox</param>
    /// <param name="text">Default text in textbox</param>
    /// <param name="widthLabel">Width of label in pixel, optional</param>
    /// <param name="width">Width of textbox in pixel, optional</param>
    /// <param name="multiline">Multiline textbox - add \r\n for line breaks</param>
    /// <param name="writeable"></param>
    /// <param name="rightLabel">Text to be displayed on right side of input box</param>
    public LabelTextbox(string label, string text = "", int widthLabel = 0, int width = 0, bool multiline = false, bool writeable = true, string rightLabel = "")
    {
      _label = StandardLayouts.Label(label);
      if (widthLabel > 0)
        _label.Width = widthLabel;

      if (multiline)
        _textBox = new TextArea() {Text = text, AcceptsReturn = true, SpellCheck = false, ReadOnly = !writeable};
      else
        _textBox = new TextBox() {Text = text, ReadOnly = !writeable, AutoSelectMode = AutoSelectMode.Always};
      // Read-only boxes get the control background so they look different from editable ones.
      if (!writeable)
        _textBox.BackgroundColor = SystemColors.Control;

      _textBox.TextChanged += (s, e) =>
                              {
                                if (!_noevent)
                                  OnNewValue?.Invoke(_textBox);
                              };

      _textBox.KeyDown += (s, e) =>
                          {
                            if (e.Key == Keys.Enter && !_noevent && !multiline)
                            {
                              e.Handled = true;
                              OnEnterPressed?.Invoke(_textBox);
                            }
                            else if (e.Key == Keys.Escape && !_noevent)
                            {
                              e.Handled = true;
                              OnEscPressed?.Invoke(_textBox);
                            }
                          };

      if (width > 0)
        _textBox.Width = width;

      Padding = new Padding(0);
      // With no label text there is no gap, so the textbox lines up with unlabelled rows.
      Spacing = string.IsNullOrEmpty(label) ? 0 : 6;
      Orientation = Orientation.Horizontal;
      VerticalContentAlignment = multiline ? VerticalAlignment.Top : VerticalAlignment.Center;

      Items.Add(_label);
      // The textbox fills the spare width only when no fixed width was given.
      Items.Add(new StackLayoutItem(_textBox, VerticalAlignment.Stretch, expand: width == 0));
      if(!string.IsNullOrEmpty(rightLabel))
        Items.Add(new Label() { Text = rightLabel});
    }

    public string Placeholder
    {
      // Only works on single-line boxes; on a multiline box this throws.
      set { (_textBox as TextBox).PlaceholderText = value; }
    }

    public string Label => _label.Text;

    /// <summary>
    /// False when the box shows the multiple-values marker set by SetListValues.
    /// </summary>
    public bool HasValue => this.Text != GlobalConst.MultibleValues;
    
    /// <summary>
    /// Set the given values into the textbox
    /// </summary>
    public void SetListValues(List<string> values)
    {
      // Events are blocked while the text is filled; if a handler throws in between, the flag
      // stays set.
      _noevent = true;

      Text = string.Empty;

      // Shows the shared value if all entries are equal; for example "a","a" gives "a" and "a","b"
      // gives the multiple-values marker. An empty list gives an empty box.
      for (int i = 0; i < values.Count; i++)
      {
        if (i == 0)
        {
          Text = values[i];
        }
        else
        {
          if (Text != values[i])
          {
            Text = LanraVia.Db.GlobalConst.MultibleValues;
            break;
          }
        }
      }

      _noevent = false;
    }

    /// <summary>
    /// Make the textbox active
    /// </summary>
    public override void Focus()
    {
      _textBox.Focus();
    }

    /// <summary>
    /// Set value without triggering the value changed event
    /// </summary>
    /// <param name="value">The value to be set</param>
    public void SetSelectedValueNoEvent(string value)
    {
      // SetListValues resets _noevent to false itself; setting it again here does not change that.
      _noevent = true;
      List<string> values = new List<string>();
      values.Add(value);
      SetListValues(values);
      _noevent = false;
    }
  }
}
