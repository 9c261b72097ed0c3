/*
 * Declares a serializable exception whose only constructor passes its message straight to the base
 * Exception.
 */
using System;


[System.Serializable]
public class InventoryException : Exception {

	public InventoryException(string msg)
		: base(msg)
	{
	}

}
