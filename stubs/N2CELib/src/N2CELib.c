/* Stands in for the native N2CELib.dll (the controller packet encryption library of part 035's
 * N2CEWrapper), which is not in the source. Plain stand-in: it keeps the state the wrapper passes,
 * reports no packet as encrypted, and "encrypts" and "decrypts" by leaving the bytes as they are. */
#include <stdint.h>
#include <string.h>

#pragma pack(push, 1)
typedef struct { uint32_t serial; uint32_t fixedPart; uint64_t sequence; } TinitVect;
typedef struct { int32_t type; uint8_t key[16]; TinitVect InitialVector; } Tencrypt;
#pragma pack(pop)

uint8_t msgEncrypt_init(Tencrypt *enc, uint32_t serial)
{
    memset(enc, 0, sizeof(*enc));
    enc->InitialVector.serial = serial;
    return 1;
}

uint8_t msgEncrypt_isEncrypted(const uint8_t *packet)
{
    (void)packet;
    return 0;
}

uint8_t msgEncrypt_setKey(Tencrypt *enc, int32_t type, const uint8_t *key)
{
    if (key == NULL) return 0;
    enc->type = type;
    memcpy(enc->key, key, sizeof(enc->key));
    return 1;
}

static uint8_t pass_through(Tencrypt *enc, const uint8_t *src, uint32_t srcLen, uint32_t *outLen)
{
    (void)enc;
    if (src == NULL) return 0;
    *outLen = srcLen;
    return 1;
}

uint8_t msgEncrypt_encryptPacket(Tencrypt *enc, uint8_t *src, uint32_t srcLen, uint32_t *encryptLen) { return pass_through(enc, src, srcLen, encryptLen); }
uint8_t msgEncrypt_decryptPacket(Tencrypt *enc, uint8_t *src, uint32_t srcLen, uint32_t *decryptLen) { return pass_through(enc, src, srcLen, decryptLen); }
uint8_t msgEncrypt_encrypt(Tencrypt *enc, uint8_t *src, uint32_t srcLen, uint32_t *encryptLen) { return pass_through(enc, src, srcLen, encryptLen); }
uint8_t msgEncrypt_decrypt(Tencrypt *enc, uint8_t *src, uint32_t srcLen, uint32_t *decryptLen) { return pass_through(enc, src, srcLen, decryptLen); }
