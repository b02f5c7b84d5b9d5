using System.IO;

namespace NorraVio.ElriRo
{
	/// <summary>
	/// Primitive data types cab be 'signed' by the digital signature.
	/// The data is written in primitive types to a binarywriter,
	/// while the signing ensures writer to wait until digital signature
	/// software is done with hashing / signing.
	/// </summary>
	internal interface ISignable
	{
		/// <summary>
		/// Converts the current object into a primitive representation 
		/// using a BinaryWriter object.
		/// </summary>
		/// <param name="o_writer">writer to use for serialization</param>
		void GetDataToSign(BinaryWriter o_writer);
	}
}
