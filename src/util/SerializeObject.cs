/*
 * Declares binary serialization: write with a BinaryWriter, read back with a BinaryReader and a
 * version number, report the current version, and clear state.
 */
using System.IO;

namespace NntpApp.util
{
	public interface SerializeObject
	{
		void Serialize(BinaryWriter w);
		void Deserialize(BinaryReader r, int version);

		int SerializeVersion();
		void SerializeClear();
	}
}
