using UnityEngine;

/// <summary>
/// The opening for a socket in the outer wall. It shares its object with the Socket that
/// imports and exports through it. The angle is the way the opening faces; once the wall at this
/// coordinate exists, the socket is fixed to that wall and joins the equipment.
/// </summary>
public class SocketTile : BigPharmaBase
{
	/// <summary>
	/// Id of the equipment spec every socket uses.
	/// </summary>
	public const string SOCKET_SPEC_ID = "port";

	public int m;
	public int n;

	private int _angle;

	private Socket _socket = null;
	public Socket socket {
		get {
			if (_socket == null) {
				_socket = GetComponent<Socket>();
			}
			return _socket;
		}
	}

	public int angle {
		get {
			return _angle;
		}
		set {
			_angle = value;
			socket.setTypeAndAngle(backbone.store.equipmentSpecsById[SOCKET_SPEC_ID], _angle);
		}
	}

	/// <summary>
	/// The socket takes the wall as its master and is registered, drawn and layered like any
	/// other piece of equipment.
	/// </summary>
	public void AttachToWall(Wall wall)
	{
		socket.masterWall = wall;
		backbone.sockets.Add(socket);
		socket.CreateLayers();
		backbone.grid.InsertIntoRelayered(socket, backbone.grid.GetRelayeredListForCoord(m, n));
	}
}
