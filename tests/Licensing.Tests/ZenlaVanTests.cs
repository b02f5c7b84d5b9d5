/*
 * These tests cover the container format. First, PDES buffer encryption is checked on its own.
 * WriteContainer then builds a container file from a ZIP that holds an encrypted header and its
 * key, and Reader and MSaxReader are pointed at that file. Each test deletes the temporary file it
 * made.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Xunit;
using ZenlaVan;

namespace Licensing.Tests
{
    public class ZenlaVanTests
    {
        [Fact]
        public void PdesDecryptsWhatItEncrypts()
        {
            // The buffer is 27 bytes, an odd length, so the round trip also covers a size that no
            // even block divides.
            var data = Encoding.UTF8.GetBytes("odd-sized buffer of 27 byte");
            var encrypted = PDESEncryptor.EncryptBuffer(data, data.Length, 0x5EED1234);
            // The ciphertext must differ from the input, and decrypting with the same key and
            // length must give the input back exactly.
            Assert.NotEqual(data, encrypted);
            Assert.Equal(data, PDESDecryptor.DecryptBuffer(encrypted, encrypted.Length, 0x5EED1234));
        }

        /// <summary>
        /// Writes a container as the format has it: a ZIP whose signatures read "MT", with an
        /// encrypted header.xml, its key in blob_0000, and one more entry.
        /// </summary>
        private static string WriteContainer(byte[] header, uint key)
        {
            var zip = new MemoryStream();
            using (var file = new ZipFile())
            {
                file.AddEntry("header.xml", PDESEncryptor.EncryptBuffer(header, header.Length, key));
                // blob_0000 holds the uint 1 followed by the uint key: eight bytes in
                // BitConverter's byte order.
                file.AddEntry("blob_0000", BitConverter.GetBytes(1u).Concat(BitConverter.GetBytes(key)).ToArray());
                file.AddEntry("blob_0001", Encoding.UTF8.GetBytes("payload"));
                file.Save(zip);
            }

            var bytes = zip.ToArray();
            // The loop stops three bytes before the end, so bytes[i + 3] stays in range.
            for (var i = 0; i < bytes.Length - 3; i++)
            {
                // Matches the ZIP signatures PK 1 2, PK 3 4 and PK 5 6 (central directory, local
                // file header, end of central directory). Only their PK is rewritten to MT; the
                // digits stay as they are.
                if (bytes[i] == 'P' && bytes[i + 1] == 'K' && (bytes[i + 2] == 1 || bytes[i + 2] == 3 || bytes[i + 2] == 5) && bytes[i + 3] == bytes[i + 2] + 1)
                {
                    bytes[i] = (byte)'M';
                    bytes[i + 1] = (byte)'T';
                }
            }

            // GetTempFileName creates an empty file, which the container bytes then overwrite.
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void TheReaderGivesBackTheHeaderAndEntriesOfAContainer()
        {
            var header = Encoding.UTF8.GetBytes("<mat:ProjectFile xmlns:mat=\"urn:nordeno\"><Index>1</Index></mat:ProjectFile>");
            var path = WriteContainer(header, 0xC0FFEE);

            byte[] read;
            // Unzip gives back header.xml decrypted with the key read from blob_0000.
            Reader.Unzip(path, out read);
            Assert.Equal(header, read);
            byte[] entry;
            // UnzipFile returns true with the entry's bytes for a name in the container, and false
            // for a name the container lacks.
            Assert.True(Reader.UnzipFile(path, "blob_0001", out entry));
            Assert.Equal("payload", Encoding.UTF8.GetString(entry));
            Assert.False(Reader.UnzipFile(path, "missing", out entry));
            File.Delete(path);
        }

        private sealed class NodeTaker : ISaxPersist
        {
            public readonly System.Collections.Generic.List<string> EndTags = new System.Collections.Generic.List<string>();
            /// <summary>
            /// Accepts every tag; for Record it takes the whole node through GetCurrentNode.
            /// </summary>
            public override bool HandleTag(string i_tag, MSaxReader i_reader)
            {
                if (i_tag == "Record")
                {
                    i_reader.GetCurrentNode();
                }

                return true;
            }
            public override void HandleEndTag(string i_endTag) { EndTags.Add(i_endTag); }
        }

        [Fact]
        public void TheSaxReaderEndsANodeTakenWholeUnderItsOwnName()
        {
            // Expected end tags: Record once for the node taken whole, without its child Id being
            // reported, then Next and Records.
            var path = WriteContainer(Encoding.UTF8.GetBytes("<Records><Record><Id>1</Id></Record><Next></Next></Records>"), 0xC0FFEE);
            var handler = new NodeTaker();
            new MSaxReader().Parse(path, handler);
            Assert.Equal(new[] { "Record", "Next", "Records" }, handler.EndTags);
            File.Delete(path);
        }
    }
}
