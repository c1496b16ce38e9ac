/*
 * Counts open popups by id. Popups register when shown and unregister when closed, and
 * IsPopupActive is true while any registration remains.
 */
using System.Collections.Generic;
using Core.Utils;

public class PopupTracker : MonoSingleton<PopupTracker>
{
    List<int> m_registeredList;
 
    protected override void Init()
    {
        m_registeredList = new List<int>();
    }
    
    public void Register(int id)
    {
        m_registeredList.Add(id);
    }

    public void Unregister(int id)
    {
        // List.Remove drops only the first matching id, so an id registered twice needs two calls;
        // an unknown id is ignored.
        m_registeredList.Remove(id);
    }

    public bool IsPopupActive()
    {
        return (m_registeredList.Count > 0);
    }
}
