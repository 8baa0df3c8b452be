/*
 * Provides the key agreement and AES-256-CBC routines used to protect exchanged files. Keys come
 * from two paths. CNG objects from LoadPrivateKey and ImportPublicKey give a SHA-256 derived
 * 32-byte key through CreateDeriveKeyMaterial. BouncyCastle PEM text from ECCGenKey and
 * ExportPublic gives the raw shared secret, padded to 32 bytes, through ECCAgreement. Either
 * result can serve as the key for the Encrypt and Decrypt methods, which all use the shared IV and
 * default padding, so each can read its counterpart's output. The zip methods chain SharpZipLib
 * streams with a crypto stream; encryption leaves the caller's stream open, and DecryptZipStream
 * also unpacks nested zip files.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Alnotor.Connectivity.Security
{
    public static class SecurityHelper
    {
        /// <summary>
        /// Frame lines for the PEM text built by ExportPublicKeyToPEMFormat; ImportPublicKey
        /// removes them by plain text replacement, so input must use exactly these markers.
        /// </summary>
        public const string PUBLIC_KEY_BEGIN = "-----BEGIN PUBLIC KEY-----";
        public const string PUBLIC_KEY_END = "-----END PUBLIC KEY-----";

        /// <summary>
        /// Expects base64 text of a CNG EccPrivateBlob, not PEM; bad base64 throws FormatException
        /// from Convert before CNG sees it. The object is set up by CreateECDiffieHellmanCng, so it
        /// derives keys the same way as imported public keys.
        /// </summary>
        public static ECDiffieHellmanCng LoadPrivateKey(string base64Key)
        {
            return CreateECDiffieHellmanCng(CngKey.Import(Convert.FromBase64String(base64Key), CngKeyBlobFormat.EccPrivateBlob));
        }

        /// <summary>
        /// Choosing the hash derivation with SHA-256 makes DeriveKeyMaterial return the SHA-256
        /// digest of the shared secret, always 32 bytes, which is the key length the AES-256
        /// methods below need.
        /// </summary>
        private static ECDiffieHellmanCng CreateECDiffieHellmanCng(CngKey key)
        {
            ECDiffieHellman.Create();

            return new ECDiffieHellmanCng(key)
            {
                KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash,
                HashAlgorithm = CngAlgorithm.Sha256
            };
        }

        /// <summary>
        /// The exported EccPublicBlob holds an 8-byte header (magic and key length) before the X
        /// and Y coordinates. So a blob over 64 bytes is cut after its first 8 bytes; a P-256 blob
        /// of 72 bytes leaves 64. Then prefix is put in front and the base64 text is wrapped.
        /// </summary>
        public static string ExportPublicKeyToPEMFormat(CngKey key)
        {
            var blob = key.Export(CngKeyBlobFormat.EccPublicBlob);

            if (blob.Length > 64)
            {
                blob = blob.Skip(8).ToArray();
            }
            var exportedKey = Combine(prefix, blob);

            using (TextWriter outputStream = new StringWriter())
            {
                char[] base64 = Convert.ToBase64String(exportedKey).ToCharArray();
                outputStream.WriteLine(PUBLIC_KEY_BEGIN);
                // Each pass writes at most 64 characters; 100 base64 characters give lines of 64
                // and then 36.
                for (int i = 0; i < base64.Length; i += 64)
                {
                    outputStream.WriteLine(base64, i, Math.Min(64, base64.Length - i));
                }
                outputStream.WriteLine(PUBLIC_KEY_END);
                // The text ends with the end marker and a line break, all breaks being
                // Environment.NewLine; ImportPublicKey strips both CR and LF, so either style
                // reads back.
                return outputStream.ToString();
            }
        }

        /// <summary>
        /// Concatenates the arrays in argument order into one new array of their total length; for
        /// {1,2} and {3} it returns {1,2,3}. A null element throws when its length is summed.
        /// </summary>
        public static byte[] Combine(params byte[][] arrays)
        {
            var rv = new byte[arrays.Sum(a => a.Length)];
            int offset = 0;
            foreach (byte[] array in arrays)
            {
                System.Buffer.BlockCopy(array, 0, rv, offset, array.Length);
                offset += array.Length;
            }
            return rv;
        }

        /// <summary>
        /// Reverses ExportPublicKeyToPEMFormat: markers and CR/LF are removed, the body decoded and
        /// prefix.Length bytes dropped without checking them. If 64 bytes remain they are taken as
        /// raw X and Y and P256PublicMagic is put in front to form the 72-byte blob CNG expects.
        /// Any other length goes to CNG as if it already were a full blob.
        /// </summary>
        public static ECDiffieHellmanCng ImportPublicKey(String publicPem)
        {
            var b64String = publicPem
                .Replace(PUBLIC_KEY_BEGIN, "")
                .Replace(PUBLIC_KEY_END, "")
                .Replace("\r", "")
                .Replace("\n", "");

            var raw = Convert.FromBase64String(b64String);

            //Убираем специфичный префикс
            raw = raw.Skip(prefix.Length).ToArray();

            return CreateECDiffieHellmanCng(CngKey.Import(raw.Length == 64
                ? Combine(P256PublicMagic, raw)
                : raw, CngKeyBlobFormat.EccPublicBlob));
        }

        /// <summary>
        /// Pairs the first argument's private key with the second's public key; with the setup from
        /// CreateECDiffieHellmanCng the result is a 32-byte SHA-256 digest. Both sides get the same
        /// bytes when each uses its own private key and the peer's public key.
        /// </summary>
        public static byte[] CreateDeriveKeyMaterial(ECDiffieHellmanCng serverECDH1, ECDiffieHellmanCng clientECDH1)
        {
            return serverECDH1.DeriveKeyMaterial(clientECDH1.PublicKey);
        }

        /// <summary>
        /// Every AES routine in this class passes this same 16-byte array as the CBC IV, matching
        /// the 128-bit block size; encryption and decryption agree only because they read the same
        /// array.
        /// </summary>
        public static byte[] IV = new byte[16];

        /// <summary>
        /// Key length field of the CNG blob header, 32 as a little-endian int, the byte length of
        /// one P-256 coordinate.
        /// </summary>
        public static byte[] P256_KEY_LENGTH = new byte[] { 32, 0, 0, 0 };

        public static int BCRYPT_ECDH_PUBLIC_P256_MAGIC = 827016005;
        public static int BCRYPT_ECDH_PRIVATE_P256_MAGIC = 843793221;
        /// <summary>
        /// Fixed header bytes that ExportPublicKeyToPEMFormat puts before the 64 raw key bytes and
        /// that ImportPublicKey strips off by length alone.
        /// </summary>
        public static byte[] prefix = Convert.FromBase64String("MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE");
        /// <summary>
        /// Eight-byte header for a CNG P-256 public blob: the public magic value in machine byte
        /// order followed by P256_KEY_LENGTH. It must stay below the fields it reads, since static
        /// initialisers run in textual order and earlier it would see null and zero.
        /// </summary>
        public static byte[] P256PublicMagic = Combine(BitConverter.GetBytes(BCRYPT_ECDH_PUBLIC_P256_MAGIC), P256_KEY_LENGTH);

        /// <summary>
        /// Writes a new private key as ASCII PEM to privKeyFile; File.Create overwrites any
        /// existing file.
        /// </summary>
        public static void ECCGenKey(string privKeyFile, int key_size)
        {
            using (FileStream pemStream = File.Create(privKeyFile))
            using (var streamWriter = new StreamWriter(pemStream, Encoding.ASCII))
                ECCGenKeyInternal(streamWriter, key_size);
        }

        /// <summary>
        /// Same generation as the file overload but returns the PEM text, which
        /// ExportPublic(string) and ECCAgreementFromText accept as the private key.
        /// </summary>
        public static string ECCGenKey(int keySize)
        {
            using (var streamWriter = new StringWriter())
            {
                ECCGenKeyInternal(streamWriter, keySize);
                return streamWriter.ToString();
            }
        }

        /// <summary>
        /// BouncyCastle chooses a curve for key_size and the private part is written as PEM.
        /// ExportPublic and LoadPEMFile later cast what PemReader reads from this text to a full
        /// key pair.
        /// </summary>
        private static void ECCGenKeyInternal(TextWriter writer, int key_size)
        {
            var gen = new ECKeyPairGenerator();
            var random = new SecureRandom();
            gen.Init(new KeyGenerationParameters(random, key_size));
            var keyPair = gen.GenerateKeyPair();

            var privateKeyWriter = new Org.BouncyCastle.OpenSsl.PemWriter(writer);
            privateKeyWriter.WriteObject(keyPair.Private);
            // The flush pushes the PEM text into the caller's writer, which ECCGenKey(int) reads
            // right after; the PemWriter itself is never disposed.
            privateKeyWriter.Writer.Flush();
        }

        /// <summary>
        /// Reads a private key PEM file and writes its public key as ASCII PEM to pubKeyFile,
        /// creating or truncating it.
        /// </summary>
        public static void ExportPublic(string privKeyFile, string pubKeyFile)
        {
            using (FileStream pemStream = File.OpenRead(privKeyFile))
            using (FileStream pubStream = File.Create(pubKeyFile))
            using (StreamReader pemReader = new StreamReader(pemStream, Encoding.ASCII))
            using (StreamWriter outputStream = new StreamWriter(pubStream, Encoding.ASCII))
                ExportPublic(pemReader, outputStream);
        }

        /// <summary>
        /// Text variant: takes private key PEM, returns public key PEM.
        /// </summary>
        public static string ExportPublic(string keyStr)
        {
            using (TextReader inputStream = new StringReader(keyStr))
            using (var outStream = new StringWriter())
            {
                ExportPublic(inputStream, outStream);
                return outStream.ToString();
            }
        }

        /// <summary>
        /// PemReader yields a full key pair for private key PEM, so input holding only a public key
        /// fails the cast with InvalidCastException.
        /// </summary>
        private static void ExportPublic(TextReader inPrivKeyStream, TextWriter outPubKeyStream)
        {
            var privKeyPair = ((AsymmetricCipherKeyPair)new Org.BouncyCastle.OpenSsl.PemReader(inPrivKeyStream).ReadObject());
            var publicKeyWriter = new Org.BouncyCastle.OpenSsl.PemWriter(outPubKeyStream);
            publicKeyWriter.WriteObject(privKeyPair.Public);
            publicKeyWriter.Writer.Flush();
        }

        /// <summary>
        /// First argument is the peer's public key PEM file, second the local private key PEM file;
        /// the result is the raw ECDH secret, with no hash applied as in CreateDeriveKeyMaterial.
        /// </summary>
        public static byte[] ECCAgreement(string pubKeyFile, string privKeyFile)
        {
            using (FileStream pubKeyFileStream = File.OpenRead(pubKeyFile))
            using (TextReader pubKeyStream = new StreamReader(pubKeyFileStream))
            using (FileStream privKeyFileStream = File.OpenRead(privKeyFile))
            using (TextReader privKeyStream = new StreamReader(privKeyFileStream))
                return ECCAgreement(pubKeyStream, privKeyStream);
        }

        /// <summary>
        /// Text variant of ECCAgreement with the same argument order: peer's public PEM first,
        /// local private PEM second.
        /// </summary>
        public static byte[] ECCAgreementFromText(string pubKey, string privKey)
        {
            using (TextReader pubKeyStream = new StringReader(pubKey))
            using (TextReader privKeyStream = new StringReader(privKey))
                return ECCAgreement(pubKeyStream, privKeyStream);
        }

        /// <summary>
        /// Uses BouncyCastle's basic ECDH agreement, whose result is the shared point's X
        /// coordinate as an unsigned integer.
        /// </summary>
        private static byte[] ECCAgreement(TextReader pubKeyStream, TextReader privKeyStream)
        {
            var remoteParams = LoadPEMFile<ECKeyParameters>(pubKeyStream, false);
            var localParams = LoadPEMFile<ECKeyParameters>(privKeyStream, true);
            var e = AgreementUtilities.GetBasicAgreement("ECDH");
            e.Init(localParams);
            var secret = e.CalculateAgreement(remoteParams).ToByteArrayUnsigned();
            // ToByteArrayUnsigned drops leading zero bytes, so a secret whose top byte is zero
            // comes out as 31 bytes; it is right-aligned into 32 bytes to keep a fixed AES-256 key
            // length. Longer secrets are returned unchanged.
            if (secret.Length < 32)
            {
                var temp = new byte[32];
                secret.CopyTo(temp, temp.Length - secret.Length);
                secret = temp;
            }
            return secret;
        }

        /// <summary>
        /// isPriv picks how the PEM object is read: private key PEM yields a key pair whose Private
        /// part is taken, public key PEM yields the key itself. The casts through object allow
        /// returning T; the wrong kind of PEM throws InvalidCastException.
        /// </summary>
        private static T LoadPEMFile<T>(TextReader textReader, bool isPriv) where T : AsymmetricKeyParameter
        {
            var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(textReader);
            if (isPriv)
                return (T)(object)((AsymmetricCipherKeyPair)(object)pemReader.ReadObject()).Private;
            else
                return (T)(object)pemReader.ReadObject();
        }

        /// <summary>
        /// Encrypts inFile into outFile with AES-256-CBC, the shared IV and default PKCS7 padding;
        /// a key that is not 32 bytes makes the Key setter throw. outFile is created or
        /// overwritten.
        /// </summary>
        public static void EncryptFile(string inFile, string outFile, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;
                aesManaged.Key = key;
                aesManaged.IV = IV;

                using (ICryptoTransform encryptor = aesManaged.CreateEncryptor())
                {
                    using (FileStream fileStream = new FileStream(outFile, FileMode.Create))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write))
                        {
                            var readByteCount = 0;
                            var folderByteCount = 0;
                            var blocksize = aesManaged.BlockSize / 8;
                            var folderBuffer = new byte[blocksize];
                            var folderOffset = 0;

                            using (FileStream folderStream = new FileStream(inFile, FileMode.Open))
                            {
                                // Copies in 16-byte chunks; the last read returns 0, its empty
                                // write is harmless and ends the loop, so an empty file still
                                // yields one 16-byte padding block.
                                do
                                {
                                    readByteCount = folderStream.Read(folderBuffer, 0, blocksize);
                                    folderByteCount += readByteCount;
                                    cryptoStream.Write(folderBuffer, 0, readByteCount);
                                    folderOffset += blocksize;
                                } while (readByteCount > 0);

                                folderStream.Close();
                            }

                            // Adds the padding: a 20-byte file becomes 32 bytes and a 32-byte file
                            // 48, since PKCS7 always adds at least one byte.
                            cryptoStream.FlushFinalBlock();
                            cryptoStream.Close();
                        }
                        fileStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// In-memory counterpart of EncryptFile with the same key rules; key and shared IV go
        /// straight to CreateEncryptor.
        /// </summary>
        public static byte[] EncryptBytes(byte[] bytes, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = aesManaged.CreateEncryptor(key, IV))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(bytes, 0, bytes.Length);
                            cryptoStream.FlushFinalBlock();
                            cryptoStream.Close();
                            // ToArray still works after Close has closed the MemoryStream, so the
                            // whole ciphertext including the padded last block is returned.
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as EncryptFile but writes into the caller's stream through NotClosingCryptoStream,
        /// so outStream stays open after return, positioned after the ciphertext.
        /// </summary>
        public static void EncryptFile(string inFile, Stream outStream, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;
                aesManaged.Key = key;
                aesManaged.IV = IV;

                using (ICryptoTransform encryptor = aesManaged.CreateEncryptor())
                {
                    using (NotClosingCryptoStream cryptoStream = new NotClosingCryptoStream(outStream, encryptor, CryptoStreamMode.Write))
                    {
                        var readByteCount = 0;
                        var folderByteCount = 0;
                        var blocksize = aesManaged.BlockSize / 8;
                        var folderBuffer = new byte[blocksize];
                        var folderOffset = 0;

                        using (FileStream folderStream = new FileStream(inFile, FileMode.Open))
                        {
                            do
                            {
                                readByteCount = folderStream.Read(folderBuffer, 0, blocksize);
                                folderByteCount += readByteCount;
                                cryptoStream.Write(folderBuffer, 0, readByteCount);
                                folderOffset += blocksize;
                            } while (readByteCount > 0);

                            folderStream.Close();
                        }

                        // Flushing and then closing works because NotClosingCryptoStream flushes
                        // again only when HasFlushedFinalBlock is still false.
                        cryptoStream.FlushFinalBlock();
                        cryptoStream.Close();
                    }
                }
            }
        }

        // encrypt zip file

        public static void EncryptZip(string folder, byte[] key, Stream outputStream)
        {
            // Zips only the top-level files of folder straight into an AES-256-CBC stream over
            // outputStream, so no plain zip is written to disk; entries are named by file name
            // alone.
            AesManaged aesManaged = new AesManaged();
            aesManaged.KeySize = 256;
            aesManaged.BlockSize = 128;
            aesManaged.Mode = CipherMode.CBC;
            aesManaged.Key = key;
            aesManaged.IV = IV;

            using (ICryptoTransform encryptor = aesManaged.CreateEncryptor(key, IV))
            {
                // Disposal order matters: zipStream is disposed first and finishes the archive
                // into cryptoStream, then cryptoStream's override pads the last block and leaves
                // outputStream open.
                using (NotClosingCryptoStream cryptoStream = new NotClosingCryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                {
                    using (var zipStream = new ZipOutputStream(cryptoStream))
                    {
                        // Zip64 is turned on for every archive, whatever the file sizes.
                        zipStream.UseZip64 = UseZip64.On;
                        var files = Directory.GetFiles(folder);

                        foreach (var file in files)
                        {
                            // Using GetFileName makes the result compatible with XP
                            // as the resulting path is not absolute.
                            var entry = new ZipEntry(Path.GetFileName(file))
                            {
                                IsUnicodeText = true /*!!! https://github.com/icsharpcode/SharpZipLib/tree/master/src/ICSharpCode.SharpZipLib */
                            };

                            // Crc and size are handled by the library for seakable streams
                            // so no need to do them here.

                            zipStream.PutNextEntry(entry);
                            using (var fileStream = File.OpenRead(file))
                            {
                                // Using a fixed size buffer here makes no noticeable difference for output
                                // but keeps a lid on memory usage.
                                StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                            }

                            zipStream.CloseEntry();
                        }

                        // Stops the Close also Closing the underlying stream.
                        zipStream.IsStreamOwner = false;
                    }
                }
            }
        }

        /// <summary>
        /// Single-file variant of EncryptZip: the archive holds one entry named after the file name
        /// of filePath.
        /// </summary>
        public static void EncryptZipFile(string filePath, byte[] key, Stream outputStream)
        {
            AesManaged aesManaged = new AesManaged();
            aesManaged.KeySize = 256;
            aesManaged.BlockSize = 128;
            aesManaged.Mode = CipherMode.CBC;
            aesManaged.Key = key;
            aesManaged.IV = IV;

            using (ICryptoTransform encryptor = aesManaged.CreateEncryptor(key, IV))
            {
                using (NotClosingCryptoStream cryptoStream = new NotClosingCryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                {
                    using (var zipStream = new ZipOutputStream(cryptoStream))
                    {
                        zipStream.UseZip64 = UseZip64.On;
                        var file = filePath;
                        var entry = new ZipEntry(Path.GetFileName(file))
                        {
                            IsUnicodeText = true
                        };
                        zipStream.PutNextEntry(entry);
                        using (var fileStream = File.OpenRead(file))
                        {
                            StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                        }
                        zipStream.CloseEntry();
                        // Set before zipStream is disposed so finishing the archive does not close
                        // cryptoStream, which then flushes its last block in its own Dispose.
                        zipStream.IsStreamOwner = false;
                    }
                }
            }
        }

        // hack to use inner streams after writing
        private class NotClosingCryptoStream : CryptoStream
        {
            public NotClosingCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode) : base(stream, transform, mode)
            {
            }

            /// <summary>
            /// Pads the last block once, guarded by HasFlushedFinalBlock because a second
            /// FlushFinalBlock throws, then calls the base with false. CryptoStream closes the
            /// wrapped stream only on the disposing path, so it stays open. Close and using both
            /// come here, which is why callers may do both.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!HasFlushedFinalBlock)
                {
                    FlushFinalBlock();
                }
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Decrypts in write mode. Ciphertext goes through the decryptor and FlushFinalBlock checks
        /// and strips the padding, so a wrong key or damaged file usually throws
        /// CryptographicException there, with outFile already partly written.
        /// </summary>
        public static void DecryptFile(string inFile, string outFile, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;
                using (FileStream fileStream = new FileStream(inFile, FileMode.Open))
                {
                    using (ICryptoTransform decryptor = aesManaged.CreateDecryptor(key, IV))
                    {
                        using (FileStream folderStream = new FileStream(outFile, FileMode.Create))
                        {
                            var readByteCount = 0;
                            var folderByteCount = 0;
                            var blocksize = aesManaged.BlockSize / 8;
                            var folderBuffer = new byte[blocksize];

                            using (CryptoStream cryptoStream = new CryptoStream(folderStream, decryptor, CryptoStreamMode.Write))
                            {
                                do
                                {
                                    readByteCount = fileStream.Read(folderBuffer, 0, blocksize);
                                    folderByteCount += readByteCount;
                                    cryptoStream.Write(folderBuffer, 0, readByteCount);
                                } while (readByteCount > 0);

                                cryptoStream.FlushFinalBlock();
                                cryptoStream.Close();
                            }
                            folderStream.Close();
                        }
                        fileStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// In-memory inverse of EncryptBytes; input that is not a multiple of 16 bytes or decrypts
        /// to bad padding throws CryptographicException at FlushFinalBlock.
        /// </summary>
        public static byte[] DecryptBytes(byte[] bytes, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;

                using (ICryptoTransform decryptor = aesManaged.CreateDecryptor(key, IV))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(bytes, 0, bytes.Length);
                            cryptoStream.FlushFinalBlock();
                            cryptoStream.Close();
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts and extracts through UnzipStream, appending extracted paths to fileList and
        /// returning that same list. CryptoStreamWithoutDisposeFlushing reads the rest of the
        /// ciphertext when disposed, so inputStream is left past this encrypted part.
        /// </summary>
        public static System.Collections.Generic.List<string> DecryptZipStream(System.IO.Stream inputStream, string outFolder, byte[] key, List<string> fileList, Action<string> beforeWrite = null, Action<string> afterWrite = null)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;
                using (var cryptoStream = new CryptoStreamWithoutDisposeFlushing(inputStream, aesManaged.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                using (var zipInputStream = new ZipInputStream(cryptoStream))
                {
                    UnzipStream(outFolder, beforeWrite, afterWrite, fileList, aesManaged, zipInputStream);
                }


            }
            return fileList;
        }

        /// <summary>
        /// Each entry goes through a temporary file named with a trailing underscore, then replaces
        /// any existing target and is recorded. afterWrite runs in finally, so it also fires when
        /// writing fails, after the temporary file is removed.
        /// </summary>
        private static void UnzipStream(string outFolder, Action<string> beforeWrite, Action<string> afterWrite, List<string> fileList, AesManaged aesManaged, ZipInputStream zipInputStream)
        {
            ZipEntry zipEntry;
            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
            {
                // Entries whose path would leave outFolder come back null and are skipped with no
                // write and no callbacks.
                string fullZipToPath = GetEntryPath(outFolder, zipEntry.Name);
                if (fullZipToPath == null)
                {
                    continue;
                }
                string directoryName = Path.GetDirectoryName(fullZipToPath);
                // A path with no folder part gives an empty directory name and nothing is created.
                if (directoryName.Length > 0)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fullZipToPath));
                }

                if (beforeWrite != null)
                {
                    beforeWrite(fullZipToPath);
                }

                // Writing to a side file first means an existing target is only replaced once the
                // whole entry has been read.
                string tmpFileName = fullZipToPath + "_";

                try
                {
                    using (var streamWriter = File.OpenWrite(tmpFileName))
                    {
                        int size;
                        // 16 bytes times 2048 gives a 32768-byte buffer.
                        byte[] data = new byte[aesManaged.BlockSize / 8 * 2048];
                        while (true)
                        {
                            size = zipInputStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // File.Move does not overwrite, so an old target is deleted first.
                    if (File.Exists(fullZipToPath))
                    {
                        File.Delete(fullZipToPath);
                    }
                    File.Move(tmpFileName, fullZipToPath);
                    fileList.Add(fullZipToPath);
                }
                finally
                {
                    if (File.Exists(tmpFileName))
                    {
                        File.Delete(tmpFileName);
                    }
                    if (afterWrite != null)
                    {
                        afterWrite(fullZipToPath);
                    }
                }

                // A nested .zip (case-sensitive suffix) is taken off the list, as it was the last
                // path added. It is then unpacked without decryption into the same outFolder with
                // the same callbacks, its entries added by the recursive call, and deleted.
                if (fullZipToPath.EndsWith(".zip"))
                {
                    fileList.RemoveAt(fileList.Count - 1);

                    using (ZipInputStream inStream = new ZipInputStream(File.OpenRead(fullZipToPath)))
                    {
                        UnzipStream(outFolder, beforeWrite, afterWrite, fileList, aesManaged, inStream);
                    }
                    File.Delete(fullZipToPath);
                }
                // A .binpatch file is extracted, dropped from the list again and deleted;
                // beforeWrite and afterWrite have already run for it.
                if (fullZipToPath.EndsWith(".binpatch"))
                {
                    fileList.RemoveAt(fileList.Count - 1);
                    File.Delete(fullZipToPath);
                }
            }
            // Close errors are swallowed; the caller's using blocks dispose the streams again.
            try
            {
                zipInputStream.Close();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns the combined path only when its full form lies inside outFolder, otherwise null,
        /// and compares ignoring case. The separator is appended so a sibling like C:\out2 does not
        /// pass for C:\out; outFolder C:\out with entry ..\a.txt resolves to C:\a.txt and is
        /// rejected. An empty outFolder means the current directory.
        /// </summary>
        private static string GetEntryPath(string outFolder, string entryName)
        {
            string path = Path.Combine(outFolder, entryName);
            string root = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path : null;
        }
        // sharpziplib extraction
        public static List<String> DecryptZipFile(string inFile, string outFolder, byte[] key)
        {
            // Decrypts and extracts in one pass with a plain CryptoStream. Unlike UnzipStream it
            // writes each entry directly to its target, adds the path before writing, and leaves
            // nested .zip and .binpatch entries as ordinary files.
            using (FileStream fileStream = new FileStream(inFile, FileMode.Open))
            {
                List<String> list = new List<string>();
                using (AesManaged aesManaged = new AesManaged())
                {
                    aesManaged.KeySize = 256;
                    aesManaged.BlockSize = 128;
                    aesManaged.Mode = CipherMode.CBC;

                    using (CryptoStream cryptoStream = new CryptoStream(fileStream, aesManaged.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                    {
                        using (var zipInputStream = new ZipInputStream(cryptoStream))
                        {
                            ZipEntry zipEntry;
                            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                            {
                                string fullZipToPath = GetEntryPath(outFolder, zipEntry.Name);
                                if (fullZipToPath == null)
                                {
                                    continue;
                                }
                                string directoryName = Path.GetDirectoryName(fullZipToPath);
                                if (directoryName.Length > 0)
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(fullZipToPath));
                                }


                                // OpenWrite does not truncate, so an old, longer file is deleted
                                // first or its tail would remain.
                                if (File.Exists(fullZipToPath))
                                {
                                    File.Delete(fullZipToPath);
                                }
                                list.Add(fullZipToPath);
                                using (var streamWriter = File.OpenWrite(fullZipToPath))
                                {
                                    int size;
                                    byte[] data = new byte[65536];
                                    // The final read returns 0 and writes nothing, ending the
                                    // loop.
                                    do
                                    {
                                        size = zipInputStream.Read(data, 0, data.Length);
                                        streamWriter.Write(data, 0, size);
                                    } while (size > 0);
                                }

                            }
                            // Close errors are ignored so the list of extracted paths is still
                            // returned.
                            try
                            {
                                zipInputStream.Close();
                            }
                            catch { }
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the first entry's contents as a new MemoryStream at position 0, owned by the
        /// caller. Later entries are not read, and an archive with no entries gives null.
        /// </summary>
        public static System.IO.MemoryStream DecryptZipSingleFile(System.IO.Stream inputStream, byte[] key)
        {
            using (AesManaged aesManaged = new AesManaged())
            {
                aesManaged.KeySize = 256;
                aesManaged.BlockSize = 128;
                aesManaged.Mode = CipherMode.CBC;

                using (CryptoStream cryptoStream = new CryptoStream(inputStream, aesManaged.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                {
                    using (var zipInputStream = new ZipInputStream(cryptoStream))
                    {
                        ZipEntry zipEntry;
                        while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                        {
                            var outputStream = new MemoryStream();
                            int size;
                            byte[] data = new byte[65536];
                            do
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                outputStream.Write(data, 0, size);
                            } while (size > 0);
                            outputStream.Position = 0;
                            return outputStream;
                        }
                    }
                }
            }
            return null;
        }
    }
}
