using System;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The game's types that travel inside Photon events, registered with Photon by every
/// PhotonNetworkManager (a type registered before is refused, which is harmless).
/// </summary>
public static class CustomTypes
{
	public static void Register()
	{
		PhotonPeer.RegisterType(typeof(PVPProfile), (byte)'P', PVPProfile.SerializePvpFile, PVPProfile.DeserializePvpFile);
		PhotonPeer.RegisterType(typeof(Vector3), (byte)'V', SerializeVector3, DeserializeVector3);
		PhotonPeer.RegisterType(typeof(MPData), (byte)'M', SerializeMPData, DeserializeMPData);
	}

	private static byte[] SerializeVector3(object customObject)
	{
		Vector3 v = (Vector3)customObject;
		// For example, (1, 2, 3) widens to three doubles, 24 bytes in all, and the floats read
		// back unchanged.
		return ToBytes(v.x, v.y, v.z);
	}

	private static object DeserializeVector3(byte[] bytes)
	{
		double[] d = ToDoubles(bytes);
		return new Vector3((float)d[0], (float)d[1], (float)d[2]);
	}

	private static byte[] SerializeMPData(object customObject)
	{
		MPData mp = (MPData)customObject;
		return ToBytes(mp.CurrentMP, mp.Capacity, mp.GenMPRate);
	}

	private static object DeserializeMPData(byte[] bytes)
	{
		double[] d = ToDoubles(bytes);
		MPData mp = new MPData();
		mp.CurrentMP = (float)d[0];
		mp.Capacity = (float)d[1];
		// GenMPRate takes the double as it is, without the float cast the other two fields get.
		mp.GenMPRate = d[2];
		return mp;
	}

	private static byte[] ToBytes(params double[] values)
	{
		byte[] bytes = new byte[values.Length * sizeof(double)];
		Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
		return bytes;
	}

	private static double[] ToDoubles(byte[] bytes)
	{
		double[] values = new double[bytes.Length / sizeof(double)];
		Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
		return values;
	}
}
