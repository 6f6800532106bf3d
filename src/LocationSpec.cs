/*
 * Holds a location's id, image name and type as plain settable values.
 */
using UnityEngine;

public class LocationSpec
{
	public LocationSpec()
	{
	}

    public string id
    {
        get;
        set;
    }

    public string image
    {
        get;
        set;
    }

    public string type
    {
        get;
        set;
    }
}
