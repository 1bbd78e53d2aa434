using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal class PayloadStreamCodec
{
    public static Stream ReadProtectedStream(Stream stream)
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        int headerLength = binaryReader.ReadUInt16();
        byte[] header = new byte[headerLength];
        binaryReader.Read(header, DataAccess.GetInt(0), headerLength);

        int maskLength = binaryReader.ReadByte();
        byte[] mask = new byte[maskLength];
        binaryReader.Read(mask, DataAccess.GetInt(0), mask.Length);

        for (int index = DataAccess.GetInt(0); index < headerLength; index += DataAccess.GetInt(9))
        {
            header[index] = (byte)(header[index] ^ mask[index % maskLength]);
        }

        byte flags;
        SymmetricAlgorithm symmetricAlgorithm;
        using (BinaryReader headerReader = new BinaryReader(new MemoryStream(header, DataAccess.GetInt(0) != 0)))
        {
            headerReader.ReadString();
            flags = headerReader.ReadByte();
            byte algorithmCode = headerReader.ReadByte();
            byte keySource = headerReader.ReadByte();
            int keyLength = headerReader.ReadByte();
            byte[] key = new byte[keyLength];
            headerReader.Read(key, DataAccess.GetInt(0), keyLength);
            if (keySource < DataAccess.GetInt(4))
            {
                headerReader.Read(key, DataAccess.GetInt(0), keyLength);
            }
            else
            {
                byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                {
                    throw new InvalidOperationException();
                }
                Buffer.BlockCopy(publicKey, keySource + DataAccess.GetInt(201), key, DataAccess.GetInt(0), keyLength);
            }
            symmetricAlgorithm = PayloadStreamCodec.CreateAlgorithm(algorithmCode);
            symmetricAlgorithm.IV = mask;
            symmetricAlgorithm.Key = key;
        }

        MemoryStream memoryStream = new MemoryStream();
        if ((flags & DataAccess.GetInt(14)) != 0)
        {
            using (CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                PayloadStreamCodec.CopyStream(cryptoStream, memoryStream);
            }
            if ((flags & DataAccess.GetInt(9)) != 0)
            {
                memoryStream.Position = (long)DataAccess.GetInt(0);
                MemoryStream decompressed = new MemoryStream();
                StreamCopier.Decompress(memoryStream, decompressed);
                memoryStream = decompressed;
            }
        }
        else if (flags == DataAccess.GetInt(9))
        {
            StreamCopier.Decompress(binaryReader.BaseStream, memoryStream);
        }
        else
        {
            PayloadStreamCodec.CopyStream(binaryReader.BaseStream, memoryStream);
        }
        memoryStream.Position = (long)DataAccess.GetInt(0);
        return memoryStream;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte typeCode)
    {
        return PayloadStreamCodec.CreateAlgorithmCore(typeCode);
    }

    private static SymmetricAlgorithm CreateAlgorithmCore(byte typeCode)
    {
        switch (typeCode - DataAccess.GetInt(9))
        {
            case 0:
                return DES.Create();
            case 1:
                return Aes.Create();
            case 2:
                return TripleDES.Create();
            case 3:
                return Rijndael.Create();
            case 4:
                return RC2.Create();
            case 5:
                return new CustomSymmetricAlgorithm();
            default:
                return null;
        }
    }

    public static void CopyStream(Stream source, Stream dest)
    {
        byte[] buffer = new byte[DataAccess.GetInt(1167)];
        while (true)
        {
            int read = source.Read(buffer, DataAccess.GetInt(0), buffer.Length);
            if (read <= DataAccess.GetInt(0))
            {
                return;
            }
            dest.Write(buffer, DataAccess.GetInt(0), read);
        }
    }
}
