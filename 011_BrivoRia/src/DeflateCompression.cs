/*
 * Converts strings to and from raw Deflate data, holding the text as big-endian UTF-16 without a
 * byte-order mark. CompressString and DecompressString use the same encoding, so decompressing a
 * compressed string gives back the original text.
 */
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace BrivoRia
{
	public class DeflateCompression
	{
		public static string DecompressString( byte[] buffer )
		{
			// A null buffer decodes to an empty string instead of failing.
			if( null == buffer )
				return "";

			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write( buffer, 0, buffer.Length );
			memoryStream.Seek( 0,  SeekOrigin.Begin );

			DeflateStream inputDeflateStream = new DeflateStream( memoryStream, CompressionMode.Decompress, false );

			MemoryStream outputMemoryStream = new MemoryStream();
			// Inflated data is copied in chunks of 1000 * 1024 = 1,024,000 bytes until Read
			// returns 0.
			int midBufferLength = 1000 * 1024;

			byte[] midBuffer = new byte[midBufferLength];
			int iRead = inputDeflateStream.Read( midBuffer, 0, midBufferLength );
			while ( iRead > 0 )
			{
				outputMemoryStream.Write( midBuffer, 0, iRead );
				iRead = inputDeflateStream.Read( midBuffer, 0, midBufferLength );
			}

			inputDeflateStream.Close();

			byte[] outputBuffer = outputMemoryStream.ToArray();

			System.Text.UnicodeEncoding unicodeEncoding = new System.Text.UnicodeEncoding( true, false );

			return unicodeEncoding.GetString( outputBuffer, 0, outputBuffer.Length );
		}

		public static byte[] CompressString( string sString )
		{
			UnicodeEncoding unicodeEncoding = new UnicodeEncoding( true, false );

			byte[] sourceBuffer = unicodeEncoding.GetBytes( sString );
			if( null == sourceBuffer )
				return null;

			MemoryStream memoryStream = new MemoryStream();

			// Create a compression stream pointing to the destination stream
			DeflateStream deflateStream = new DeflateStream( memoryStream, CompressionMode.Compress, true );

			deflateStream.Write( sourceBuffer, 0, sourceBuffer.Length );
			// Closing the Deflate stream writes its final block. Passing leaveOpen as true keeps
			// memoryStream open so that ToArray can read the finished result.
			deflateStream.Close();

			 return memoryStream.ToArray();
		}
	}
}
