using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;

namespace BelviVo.UI
{
  /// <summary>
  /// Ordered list of open controls of one kind, where at most one is active; the list order decides
  /// which control becomes active after a close.
  /// </summary>
  public class AllControls<T> : List<T> where T : IControl
  {
    private T _active;

    protected bool _terminating = false;

    /// <summary>
    /// Sets the active control or gets a default control of no such exists.
    /// </summary>
    public T Active
    {
      // Reading Active has side effects: it may create a control, so it can return default(T)
      // during shutdown.
      get
      {
        // _active can happen as a valid value of null, means there is no active control.
        // _active == null && Count>0, happens when the list got only at runtime filled and never set to an active control
        // In both cases use the default control.
        if (IsEmpty)
          _active = CreateNew().Result;
        else if (_active==null && Count > 0)
          _active = this[0];

        return _active;
      }
      set
      {
        // Setting the same non-null control again is a no-op, so ActiveChanged is not raised
        // twice; setting null always notifies every control.
        if (value != null && value.Equals(_active))
          return;

        _active = value;
        // Update all controls
        foreach (var control in this)
          control.ActiveChanged(control.Equals(_active));
        Helper.Log(nameof(IControl.ActiveChanged) + $"{_active?.Title}");
      }
    }

    /// <summary>
    /// Use this to changed the Active control without changing the active tab.<br/>
    /// IF Active = selects the active control.
    /// </summary>
    public T ActiveInstance => _active;

    /// <summary>
    /// Tests if the active control is null or the control list is empty.
    /// </summary>
    /// <returns>True if control is null.</returns>
    public bool IsEmpty => _active == null || Count == 0;

    /// <summary>
    /// Shows the active control in the control container, creating one if there is none.
    /// </summary>
    public void Activate()
    {
      var active = Active;
      if (active != null)
        ControlContainer.CacheAdd(active);
      ControlContainer.Visible = ControlContainer._controls.Count > 0;
    }

    /// <summary>
    /// Makes sure an active control exists, creating a new one if there is none.
    /// This method should be used after Controls.ControlContainer has been assigned.
    /// </summary>
    public async Task UpdateActiveControl()
    {
      if(IsEmpty)
        _active = await CreateNew();
    }

    #region Control container

    /// <summary>
    /// This holds all open controls.
    /// </summary>
    public MultiControlPanel ControlContainer { get; set; }

    /// <summary>
    /// Create a new control of the requested type.
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public virtual async Task<T> CreateNew(UID content = null)
    {
      if (QvxApp.ShutDownInProgress)
        return default(T);

      // T needs a public parameterless constructor, or this throws at runtime.
      var control = Activator.CreateInstance<T>();

      // With no content given, a new control opens the same content as the last one in the list.
      if (content == null && Count>0) 
        content = this[Count-1].Content;

      // Added before it is activated, so the new control gets ActiveChanged(true) from this
      // setter.
      Add(control);
      Active = control;

      // Init will also set the controls content; it runs once the control is joined, so the
      // selection its content reports reaches it.
      await control.Init(content);

      // Settings are looked up by list position, so the index is only stable while controls are
      // added at the end.
      LoadSettings(Count - 1, control);

      return control;
    }

    /// <summary>
    /// Remove a control from the list.
    /// Use this method to make sure the control gets saved correctly.
    /// </summary>
    /// <param name="control">The control owning the collection</param>
    public virtual void Close(IControl control)
    {
      // Requires ControlContainer to be set; otherwise closing throws.
      ControlContainer.RemoveControl(control);
      this.Remove((T)control);

      control.Close();

      // If the active control was closed, the first remaining one becomes active, or none if the
      // list is now empty.
      if (control.Equals(_active))
      {
        if (Count > 0)
          Active = this[0];
        else
          Active = default(T);
      }

      control = null;
    }

    /// <summary>
    /// Close all open controls
    /// </summary>
    public virtual void Close()
    {
      _terminating = true;

      // Always closes index 0, because each Close removes it from the list and shifts the rest
      // down.
      while (Count > 0)
        Close(this[0]);
    }


    #endregion

    #region Settings

    public virtual void SaveSettings()
    {
    }

    public virtual void LoadSettings(int pos, T control)
    {
    }

    #endregion
  }
}
