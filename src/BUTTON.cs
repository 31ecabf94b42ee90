/*
 * Serializable record pairing a name with a Unity Rect, both set by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class BUTTON {
	public string	m_Name;
	public Rect		m_Rect;
	
	public BUTTON( string _name, Rect _rect ){
		m_Name = _name;
		m_Rect = _rect;
	}
}
