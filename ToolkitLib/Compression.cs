/*
 * Compresses or decompresses byte arrays and whole files in gzip or deflate format, chosen by
 * Type. Each public method gets a wrapping stream from OpenStream and pushes data through it, in
 * bufsize-byte chunks except for array compression. Data must be decompressed with the same Type
 * used to compress it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ToolkitLib
{
	public class Compression
	{
		public CompressType Type { get; set; }

		public Compression ( CompressType type )
		{
			Type = type;
		}

		public byte[] Compress ( byte[] source )
		{
			byte[] ret;

			using (MemoryStream dest = new MemoryStream()) {
				// The compressor must be disposed before ToArray so its final block is flushed
				// into dest; reading dest earlier would truncate the output.
				using (Stream compress = OpenStream(dest, CompressionMode.Compress)) {
					compress.Write(source, 0, source.Length);
				}

				ret = dest.ToArray();
			}

			return ret;
		}

		public byte[] Decompress ( byte[] source, int bufsize )
		{
			using (MemoryStream src = new MemoryStream(source)) {
				using (Stream decompress = OpenStream(src, CompressionMode.Decompress)) {
					using (MemoryStream dest = new MemoryStream()) {
						byte[] buffer = new byte[bufsize];
						int count;

						// The loop stops only when Read returns 0 at the end of the data, so
						// bufsize sets the chunk size, not an output limit.
						while ((count = decompress.Read(buffer, 0, buffer.Length)) != 0) {
							dest.Write(buffer, 0, count);
						}

						return dest.ToArray();
					}
				}
			}
		}

		public void Compress ( string fileSource, string fileDestination, int bufsize )
		{
			using (FileStream src = new FileStream(fileSource, FileMode.Open, FileAccess.Read)) {
				// FileMode.Create overwrites any existing destination file.
				using (FileStream dest = new FileStream(fileDestination, FileMode.Create, FileAccess.Write)) {
					using (Stream compress = OpenStream(dest, CompressionMode.Compress)) {
						byte[] buffer = new byte[bufsize];
						int count;

						while ((count = src.Read(buffer, 0, buffer.Length)) > 0) {
							compress.Write(buffer, 0, count);
						}
					}
				}
			}
		}

		public void Decompress ( string fileSource, string fileDestination, int bufsize )
		{
			using (FileStream src = new FileStream(fileSource, FileMode.Open, FileAccess.Read)) {
				using (FileStream dest = new FileStream(fileDestination, FileMode.Create, FileAccess.Write)) {
					using (Stream decompress = OpenStream(src, CompressionMode.Decompress)) {
						byte[] buffer = new byte[bufsize];
						int count;

						while ((count = decompress.Read(buffer, 0, buffer.Length)) > 0) {
							dest.Write(buffer, 0, count);
						}
					}
				}
			}
		}

		private Stream OpenStream ( Stream stream, CompressionMode mode )
		{
			switch (Type) {
				case CompressType.Zip:
					// gzip adds its own header and checksum around deflate data, so the two
					// formats are not interchangeable.
					return new GZipStream(stream, mode);
				case CompressType.Deflate:
					return new DeflateStream(stream, mode);
			}

			return null;
		}
	}

	/// <summary>
	/// Формат сжатия: Zip — gzip, Deflate — deflate.
	/// </summary>
	public enum CompressType
	{
		Zip,
		Deflate
	}
}
