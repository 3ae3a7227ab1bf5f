/*
 * Fires a callback whenever a watched value differs between Update calls, using the default
 * equality comparer; the first Update on an uninitialized listener always fires but leaves changed
 * false.
 */
using System.Collections.Generic;

using System;

namespace Beldero.Utils
{
  public class ChangeListener<T>
  {
    public T saved;
    Action on_change;
    public bool initialized;
    public bool changed;
    public ChangeListener (Action on_change) { this.on_change = on_change; }
    public ChangeListener (Action on_change, T init) { 
      this.on_change = on_change; 
      saved = init;
      initialized = true;
    }
    public void Update (T new_value)
    {
      changed = false;
      if (initialized) {
        if (EqualityComparer<T>.Default.Equals(new_value, saved)) return;
        changed = true;
        saved = new_value;
        on_change();
      } 
      else {
        saved = new_value;
        on_change();
        initialized = true;
      }
    }
  }
}
