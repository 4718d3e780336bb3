using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace GravityWars.Trial
{
    /// <summary>
    /// Provides simple encryption methods, nothing fancy.
    /// Just a key is needed to encrypt and decrypt.
    /// </summary>
    static class SimpleCryptography
    {
        static public byte[] Encrypt(string PlainText, SymmetricAlgorithm key)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream stream = new CryptoStream(ms, key.CreateEncryptor(), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(stream);

            writer.WriteLine(PlainText);

            writer.Close();
            stream.Close();
            byte[] cypherText = ms.ToArray();
            ms.Close();

            return cypherText;
        }
        
        static public string Decrypt(byte[] CypherText, SymmetricAlgorithm key)
        {
            MemoryStream ms = new MemoryStream(CypherText);
            CryptoStream stream = new CryptoStream(ms, key.CreateDecryptor(), CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(stream);
            string plainText = reader.ReadLine();
            reader.Close();
            stream.Close();
            ms.Close();
            return plainText;
        }

        static public string EncryptString(string stringToEncrypt, string sKey)
        {
            MemoryStream ms = new MemoryStream();

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);

            byte[] bEncrypted = Encrypt(stringToEncrypt, des);

            //This next bit is a bit strange, why not just
            //put the byte array into a string?
            //The reason is that a string has no encoding
            //and can come out differently to what you put in.

            char[] cCypher = new char[bEncrypted.Length];
            int j = 0;
            foreach (byte bTemp in bEncrypted)
            {
                cCypher[j++] = (char)bTemp;
            }
            return new string(cCypher);
        }

        static public string DecryptString(string sInput, string sKey)
        {
            byte[] bCypher = new byte[sInput.Length];

            char[] cIn = sInput.ToCharArray();

            int j = 0;
            foreach (char cTemp in cIn)
            {
                bCypher[j++] = (byte)cTemp;
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);

            return Decrypt(bCypher, des);
        }

    }
}
