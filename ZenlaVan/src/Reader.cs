/*
 * Reads an archive whose record signatures start with "MT" where ZIP has "PK". Each method loads
 * the file, rewrites those markers and hands the result to Ionic.Zip. UnzipFile extracts one named
 * entry. Unzip returns the header.xml entry, decrypted with PDESDecryptor when the first 32-bit
 * value of blob_0000 is 1, and its folder overload writes that header to disk.
 */
using System;

using System.IO;
using Ionic.Zip;
using System.Security.Policy;

namespace ZenlaVan
{
    public class Reader
    {
       
        public static void Unzip(String inputFile, String outputFolder)
        {
        	byte[] dummy;
	        // Calls the out overload, then writes the header bytes to header.xml in the folder,
	        // replacing any file already there.
	        Unzip(inputFile, out dummy);
	        File.WriteAllBytes(Path.Combine(outputFolder, "header.xml"), dummy);
        }

        public static bool UnzipFile(String inputFile, String inputFileNameToUnzip, out byte[] o_bytes_unzip)
        {
	        byte[] zipBuffer = File.ReadAllBytes(inputFile);
	        
	        MemoryStream memStreamIn = new MemoryStream();
	        // Only "MT" followed by 01 02, 03 04 or 05 06 is rewritten, so 'M' 'T' 03 04 becomes
	        // 'P' 'K' 03 04. The i += 3 plus the loop's own increment skips all four bytes. The
	        // last three bytes, and every byte of a file shorter than four, are copied unchanged.
	        for (int i=0;i<zipBuffer.Length;i++){            	
		        if(i <= zipBuffer.Length-4)
		        {			
			        if(zipBuffer[i] == (byte)'M' && zipBuffer[i+1] == (byte)'T' ){
				        if(zipBuffer[i+2]==0x01 && zipBuffer[i+3]==0x02 ||
					        zipBuffer[i+2]==0x03 && zipBuffer[i+3]==0x04 ||
					        zipBuffer[i+2]==0x05 && zipBuffer[i+3]==0x06){

                        memStreamIn.WriteByte((byte)'P');
                        memStreamIn.WriteByte((byte)'K');
                        memStreamIn.WriteByte(zipBuffer[i+2]);
                        memStreamIn.WriteByte(zipBuffer[i+3]);
                        i+=3;
                        continue;
				        }
			        }
			        memStreamIn.WriteByte(zipBuffer[i]);
		        }
		        else 
                {
                    memStreamIn.WriteByte( zipBuffer[i] );
		        }
	        }

        	
	        MemoryStream memStreamOut = new MemoryStream();
            bool b_found_file = false;
			foreach (ZipEntry e in ZipFile.Read(new MemoryStream(memStreamIn.ToArray())))
			{
				// Every entry with this name is extracted into the same stream, so duplicates are
				// concatenated. With no match, the result is an empty array and false.
				if (e.FileName == inputFileNameToUnzip && !e.IsDirectory)
				{
					e.Extract(memStreamOut);
                    b_found_file=true;
				}
			}
            o_bytes_unzip = memStreamOut.ToArray();
            memStreamOut.Close();
            memStreamIn.Close();
            return b_found_file;
        }
        public static void Unzip(String inputFile, out byte[] o_bytes_header)
        {
        {

	        byte[] zipBuffer = File.ReadAllBytes(inputFile);
	        
	        MemoryStream memStreamIn=new MemoryStream();
	        for (int i=0;i<zipBuffer.Length;i++){		           
		        if(i <= zipBuffer.Length-4)
		        {			
			        if(zipBuffer[i] == (byte)'M' && zipBuffer[i+1] == (byte)'T' ){
				        if(zipBuffer[i+2]==0x01 && zipBuffer[i+3]==0x02 ||
					        zipBuffer[i+2]==0x03 && zipBuffer[i+3]==0x04 ||
					        zipBuffer[i+2]==0x05 && zipBuffer[i+3]==0x06){

                        memStreamIn.WriteByte((byte)'P');
                        memStreamIn.WriteByte((byte)'K');
                        memStreamIn.WriteByte(zipBuffer[i+2]);
                        memStreamIn.WriteByte(zipBuffer[i+3]);
                        i+=3;
                        continue;
				        }
			        }
			        memStreamIn.WriteByte(zipBuffer[i]);
		        }
		        else 
				   memStreamIn.WriteByte( zipBuffer[i] );
	        }


	        MemoryStream memStreamOut = new MemoryStream();
	        MemoryStream memStreamOut1 = new MemoryStream();
			foreach (ZipEntry e in ZipFile.Read(new MemoryStream(memStreamIn.ToArray())))
			{
				if (e.FileName == "blob_0000" && !e.IsDirectory)
				{
					e.Extract(memStreamOut);
				}

				if (e.FileName == "header.xml" && !e.IsDirectory)
				{
					e.Extract(memStreamOut1);
				}
			}
			
			uint crypted = 0;
			uint key=0;
			// BitConverter reads in machine byte order. If blob_0000 is missing or shorter than 4
			// bytes, crypted stays 0 and the header is returned as stored. The length checks
			// matter because GetBuffer's array can be longer than the data.
			if (memStreamOut.Length>=4) crypted =BitConverter.ToUInt32(memStreamOut.GetBuffer(),0);
			if (memStreamOut.Length>=8) key =BitConverter.ToUInt32(memStreamOut.GetBuffer(),4);

			byte[] decrypted=null;
			if (crypted == 0x00000001)
			{
				// The key is the second 32-bit value of blob_0000, or 0 if that entry has fewer
				// than 8 bytes.
				decrypted = PDESDecryptor.DecryptBuffer(memStreamOut1.ToArray(), (int)memStreamOut1.Length, key);
			}
			else
			{
				// If header.xml is missing, the result is an empty array.
				decrypted = memStreamOut1.ToArray();
			}

            o_bytes_header=decrypted;
            memStreamOut.Close();
            memStreamIn.Close();
            }
        }
    }
}
