// Stand-in for PCLCrypto (not served here): the symmetric cipher the app keeps its offline PINs with, handed on to
// System.Security.Cryptography. With no IV given, the IV is all zeros.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithmName { Aes }

    public enum SymmetricAlgorithmMode { Cbc }

    public enum SymmetricAlgorithmPadding { PKCS7 }

    public interface ICryptographicKey
    {
    }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithmName name, SymmetricAlgorithmMode mode, SymmetricAlgorithmPadding padding);
    }

    public interface ICryptographicEngine
    {
        /// <summary>
        /// Encrypt and Decrypt take no IV argument here, unlike PCLCrypto's, which accept an
        /// optional one.
        /// </summary>
        byte[] Encrypt(ICryptographicKey key, byte[] data);
        byte[] Decrypt(ICryptographicKey key, byte[] data);
    }

    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new ProviderFactory();

        public static ICryptographicEngine CryptographicEngine { get; } = new Engine();

        // Aes, Cbc and PKCS7 are the only choices, so they are the .NET settings below.
        class ProviderFactory : ISymmetricKeyAlgorithmProviderFactory
        {
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithmName name, SymmetricAlgorithmMode mode, SymmetricAlgorithmPadding padding) => new Provider();
        }

        class Provider : ISymmetricKeyAlgorithmProvider
        {
            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new Key((byte[])keyMaterial.Clone());
        }

        class Key : ICryptographicKey
        {
            public Key(byte[] material)
            {
                Material = material;
            }

            public byte[] Material { get; }

            public Aes Create()
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Material;
                aes.IV = new byte[aes.BlockSize / 8];
                return aes;
            }
        }

        class Engine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data)
            {
                using (var aes = ((Key)key).Create())
                using (var encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data)
            {
                using (var aes = ((Key)key).Create())
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
