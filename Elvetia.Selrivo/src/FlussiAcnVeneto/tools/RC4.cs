/*
 * Decrypts, or equally encrypts, a byte array with RC4. The 256-byte state is built from the key
 * on every call, so calls share nothing. Each data byte is then XORed with the next keystream
 * byte.
 */
namespace FlussiAcnVeneto.tools
{
    /// <summary>
    /// RC4 stream cipher of the .flussi files. Encrypting and decrypting are the same operation.
    /// </summary>
    public static class RC4
    {
        public static byte[] Decrypt(byte[] key, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
            }
            for (int i = 0, j = 0; i < 256; i++)
            {
                // Key scheduling repeats the key bytes cyclically; an empty key makes the modulo
                // throw DivideByZeroException.
                j = (j + s[i] + key[i % key.Length]) & 255;
                Swap(s, i, j);
            }

            byte[] result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                Swap(s, i, j);
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }

        private static void Swap(byte[] s, int i, int j)
        {
            byte t = s[i];
            s[i] = s[j];
            s[j] = t;
        }
    }
}
