/*
 * Stand-in for SPSecureAPI.dll, the IC-card driver that TORDALOR/src/TORDALOR/SPProxy.cs
 * calls through DllImport. Built as libSPSecureAPI.so, the name Mono probes for "SPSecureAPI.dll".
 *
 * The reader holds one plain card: a card ID, a certificate number, an enterprise code, mode and
 * name, a PIN it checks, and a signing certificate (plain text, see make_cert). There is no real
 * key pair: a signature is SHA-1 over the certificate followed by the (hashed) data, so anyone
 * holding the certificate can check it with SpcVerifySignData. Digests and signatures are always
 * computed from the bytes passed in.
 *
 * Output buffers follow SPProxy's convention: the caller passes the buffer size in *len, the
 * driver writes the real length back; a buffer too small returns SPC_E_BUFFER with the needed
 * length in *len. Strings returned by value (SpcGetErrMsg) are malloc'd, as Mono frees them.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "sha1.h"

#define SPC_E_PARAM    1
#define SPC_E_BUFFER   2
#define SPC_E_PIN      3
#define SPC_E_PEM      4
#define SPC_E_VERIFY   5
#define SPC_E_CERT     6
#define SPC_E_CERTTIME 7
#define SPC_E_ENVELOPE 8
#define SPC_E_PRIORITY 9
#define SPC_E_RANDOM   10

/* The card in the reader. Text the C# side decodes as GB2312 is stored as GB2312 bytes. */
static const char CARD_ID[] = "8900000012345";
static const char CERT_NO[] = "0100000000A1B2C3";
static const char ENT_ID[] = "3201960001";
static const char ENT_MODE[] = "1";
/* "示例进出口贸易有限公司" in GB2312; also the card's user name (the declaring unit). */
static const char ENT_NAME[] = "\xca\xbe\xc0\xfd\xbd\xf8\xb3\xf6\xbf\xda\xc3\xb3\xd2\xd7\xd3\xd0\xcf\xde\xb9\xab\xcb\xbe";
static char card_pin[65] = "88888888";
static char priority[65] = "";

static const char *make_cert(size_t *len)
{
    static char cert[512];
    snprintf(cert, sizeof cert,
             "SN=%s\nSUBJECT=CN=%s,O=%s\nISSUER=CN=STAND-IN ROOT CA\nNOTBEFORE=20240101000000\nNOTAFTER=20341231235959\n",
             CERT_NO, CARD_ID, ENT_ID);
    *len = strlen(cert);
    return cert;
}

/* Copies the value of "key" (up to the end of its line) out of a text certificate. */
static int cert_field(const unsigned char *cert, unsigned len, const char *key, char *out, size_t cap)
{
    size_t klen = strlen(key), i = 0;
    while (i + klen <= len) {
        if ((i == 0 || cert[i - 1] == '\n') && memcmp(cert + i, key, klen) == 0) {
            size_t j = i + klen, n = 0;
            while (j < len && cert[j] != '\n' && n + 1 < cap) out[n++] = (char)cert[j++];
            out[n] = 0;
            return 0;
        }
        i++;
    }
    return -1;
}

static int put(const void *data, size_t n, unsigned char *out, unsigned *outLen)
{
    if (out == NULL || outLen == NULL) return SPC_E_PARAM;
    if (*outLen < n) { *outLen = (unsigned)n; return SPC_E_BUFFER; }
    memcpy(out, data, n);
    *outLen = (unsigned)n;
    return 0;
}

/* signature = SHA-1(certificate || data) */
static void sign_raw(const unsigned char *cert, size_t certLen, const unsigned char *data, size_t len, unsigned char sig[20])
{
    sha1_ctx c;
    sha1_init(&c);
    sha1_update(&c, cert, certLen);
    sha1_update(&c, data, len);
    sha1_final(&c, sig);
}

int SpcSetInitEnvPriority(const char *p)
{
    if (p == NULL || strlen(p) >= sizeof priority) return SPC_E_PARAM;
    strcpy(priority, p);
    return 0;
}

int SpcInitEnvEx(void)
{
    return priority[0] ? 0 : SPC_E_PRIORITY;
}

int SpcClearEnv(void)
{
    return 0;
}

int SpcVerifyPIN(const unsigned char *pin, unsigned len)
{
    if (pin == NULL) return SPC_E_PARAM;
    return (len == strlen(card_pin) && memcmp(pin, card_pin, len) == 0) ? 0 : SPC_E_PIN;
}

int SpcChangePIN(const unsigned char *oldPin, unsigned oldLen, const unsigned char *newPin, unsigned newLen)
{
    int ret = SpcVerifyPIN(oldPin, oldLen);
    if (ret != 0) return ret;
    if (newPin == NULL || newLen == 0 || newLen >= sizeof card_pin) return SPC_E_PARAM;
    memcpy(card_pin, newPin, newLen);
    card_pin[newLen] = 0;
    return 0;
}

int SpcGetCardID(unsigned char *out, unsigned *len)   { return put(CARD_ID, strlen(CARD_ID), out, len); }
int SpcGetCertNo(unsigned char *out, unsigned *len)   { return put(CERT_NO, strlen(CERT_NO), out, len); }
int SpcGetEntID(unsigned char *out, unsigned *len)    { return put(ENT_ID, strlen(ENT_ID), out, len); }
int SpcGetEntMode(unsigned char *out, unsigned *len)  { return put(ENT_MODE, strlen(ENT_MODE), out, len); }
int SpcGetEntName(unsigned char *out, unsigned *len)  { return put(ENT_NAME, strlen(ENT_NAME), out, len); }
int SpcGetUName(unsigned char *out, unsigned *len)    { return put(ENT_NAME, strlen(ENT_NAME), out, len); }

int SpcGetSignCert(unsigned char *out, unsigned *len)
{
    size_t n;
    const char *cert = make_cert(&n);
    return put(cert, n, out, len);
}

char *SpcGetErrMsg(int code)
{
    const char *msg;
    switch (code) {
    case 0: msg = "成功"; break;
    case SPC_E_PARAM: msg = "参数错误"; break;
    case SPC_E_BUFFER: msg = "输出缓冲区太小"; break;
    case SPC_E_PIN: msg = "PIN码错误"; break;
    case SPC_E_PEM: msg = "PEM数据格式错误"; break;
    case SPC_E_VERIFY: msg = "签名验证失败"; break;
    case SPC_E_CERT: msg = "证书不是由该根证书签发"; break;
    case SPC_E_CERTTIME: msg = "证书不在有效期内"; break;
    case SPC_E_ENVELOPE: msg = "数字信封格式错误或不是发给本卡的"; break;
    case SPC_E_PRIORITY: msg = "未设置设备初始化顺序"; break;
    case SPC_E_RANDOM: msg = "取随机数失败"; break;
    default: msg = "未知错误"; break;
    }
    return strdup(msg);
}

int SpcGetModuleVer(char *version)
{
    if (version == NULL) return SPC_E_PARAM;
    strcpy(version, "1.0.0");   /* SPProxy passes a StringBuilder of capacity 8 */
    return 0;
}

int SpcGetRandom(unsigned char *out, unsigned len)
{
    FILE *f = fopen("/dev/urandom", "rb");
    size_t got;
    if (f == NULL) return SPC_E_RANDOM;
    got = fread(out, 1, len, f);
    fclose(f);
    return got == len ? 0 : SPC_E_RANDOM;
}

int SpcSHA1Digest(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    unsigned char d[20];
    sha1(in, len, d);
    return put(d, 20, out, outLen);
}

int SpcSignDataNoHash(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    size_t certLen;
    const char *cert = make_cert(&certLen);
    unsigned char sig[20];
    sign_raw((const unsigned char *)cert, certLen, in, len, sig);
    return put(sig, 20, out, outLen);
}

int SpcSignData(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    unsigned char d[20];
    sha1(in, len, d);
    return SpcSignDataNoHash(d, 20, out, outLen);
}

int SpcVerifySignDataNoHash(const unsigned char *cert, unsigned certLen, const unsigned char *data, unsigned len,
                            const unsigned char *sig, unsigned sigLen)
{
    unsigned char expect[20];
    if (cert == NULL || sig == NULL) return SPC_E_PARAM;
    sign_raw(cert, certLen, data, len, expect);
    return (sigLen == 20 && memcmp(sig, expect, 20) == 0) ? 0 : SPC_E_VERIFY;
}

int SpcVerifySignData(const unsigned char *cert, unsigned certLen, const unsigned char *data, unsigned len,
                      const unsigned char *sig, unsigned sigLen)
{
    unsigned char d[20];
    sha1(data, len, d);
    return SpcVerifySignDataNoHash(cert, certLen, d, 20, sig, sigLen);
}

int SpcGetValidTimeFromCert(const unsigned char *cert, unsigned len, char *start, char *end)
{
    char a[32], b[32];
    if (cert == NULL || start == NULL || end == NULL) return SPC_E_PARAM;
    if (cert_field(cert, len, "NOTBEFORE=", a, sizeof a) != 0 || cert_field(cert, len, "NOTAFTER=", b, sizeof b) != 0
        || strlen(a) != 14 || strlen(b) != 14)
        return SPC_E_CERT;
    strcpy(start, a);
    strcpy(end, b);
    return 0;
}

/* time is "yyyyMMddHHmmss" (14 bytes); NULL means now. */
int SpcVerifyCert(const unsigned char *root, unsigned rootLen, const unsigned char *cert, unsigned certLen,
                  const unsigned char *when)
{
    char subject[256], issuer[256], from[32], to[32], now[15];
    if (root == NULL || cert == NULL) return SPC_E_PARAM;
    if (cert_field(root, rootLen, "SUBJECT=", subject, sizeof subject) != 0
        || cert_field(cert, certLen, "ISSUER=", issuer, sizeof issuer) != 0 || strcmp(subject, issuer) != 0)
        return SPC_E_CERT;
    if (SpcGetValidTimeFromCert(cert, certLen, from, to) != 0) return SPC_E_CERT;
    if (when != NULL) {
        memcpy(now, when, 14);
    } else {
        time_t t = time(NULL);
        strftime(now, sizeof now, "%Y%m%d%H%M%S", localtime(&t));
    }
    now[14] = 0;
    return (strcmp(now, from) >= 0 && strcmp(now, to) <= 0) ? 0 : SPC_E_CERTTIME;
}

/* Envelope: "SPEV" || SHA-1(recipient certificate) || data XOR SHA-1(certificate || counter) stream. */
static void envelope_xor(const unsigned char *cert, size_t certLen, const unsigned char *in, size_t len, unsigned char *out)
{
    unsigned char block[20];
    unsigned int counter;
    size_t i;
    for (i = 0; i < len; i++) {
        if (i % 20 == 0) {
            sha1_ctx c;
            unsigned char cb[4];
            counter = (unsigned int)(i / 20);
            cb[0] = counter >> 24; cb[1] = counter >> 16; cb[2] = counter >> 8; cb[3] = counter;
            sha1_init(&c);
            sha1_update(&c, cert, certLen);
            sha1_update(&c, cb, 4);
            sha1_final(&c, block);
        }
        out[i] = in[i] ^ block[i % 20];
    }
}

int SpcSealEnvelope(const unsigned char *cert, unsigned certLen, const unsigned char *in, unsigned len,
                    unsigned char *out, unsigned *outLen)
{
    if (cert == NULL || out == NULL || outLen == NULL) return SPC_E_PARAM;
    if (*outLen < 24 + len) { *outLen = 24 + len; return SPC_E_BUFFER; }
    memcpy(out, "SPEV", 4);
    sha1(cert, certLen, out + 4);
    envelope_xor(cert, certLen, in, len, out + 24);
    *outLen = 24 + len;
    return 0;
}

int SpcOpenEnvelope(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    size_t certLen;
    const char *cert = make_cert(&certLen);
    unsigned char id[20];
    if (in == NULL || out == NULL || outLen == NULL) return SPC_E_PARAM;
    sha1(cert, certLen, id);
    if (len < 24 || memcmp(in, "SPEV", 4) != 0 || memcmp(in + 4, id, 20) != 0) return SPC_E_ENVELOPE;
    if (*outLen < len - 24) { *outLen = len - 24; return SPC_E_BUFFER; }
    envelope_xor((const unsigned char *)cert, certLen, in + 24, len - 24, out);
    *outLen = len - 24;
    return 0;
}

/* PEM here is Base64; decoding skips "-----BEGIN/END ...-----" lines and whitespace. */
static const char B64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

int SpcEncodePEM(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    unsigned need = (len + 2) / 3 * 4, i, o = 0;
    if (in == NULL || out == NULL || outLen == NULL) return SPC_E_PARAM;
    if (*outLen < need) { *outLen = need; return SPC_E_BUFFER; }
    for (i = 0; i < len; i += 3) {
        unsigned v = (unsigned)in[i] << 16 | (i + 1 < len ? (unsigned)in[i + 1] << 8 : 0) | (i + 2 < len ? in[i + 2] : 0);
        out[o++] = B64[v >> 18 & 63];
        out[o++] = B64[v >> 12 & 63];
        out[o++] = i + 1 < len ? B64[v >> 6 & 63] : '=';
        out[o++] = i + 2 < len ? B64[v & 63] : '=';
    }
    *outLen = o;
    return 0;
}

int SpcDecodePEM(const unsigned char *in, unsigned len, unsigned char *out, unsigned *outLen)
{
    unsigned i = 0, o = 0, bits = 0, nbits = 0, pad = 0;
    if (in == NULL || out == NULL || outLen == NULL) return SPC_E_PARAM;
    while (i < len) {
        unsigned char ch = in[i];
        const char *p;
        if (ch == '-' && (i == 0 || in[i - 1] == '\n') && i + 5 <= len && memcmp(in + i, "-----", 5) == 0) {
            while (i < len && in[i] != '\n') i++;
            continue;
        }
        i++;
        if (ch == ' ' || ch == '\r' || ch == '\n' || ch == '\t') continue;
        if (ch == '=') { pad++; continue; }
        if (pad > 0 || ch == 0 || (p = strchr(B64, ch)) == NULL) return SPC_E_PEM;
        bits = bits << 6 | (unsigned)(p - B64);
        nbits += 6;
        if (nbits >= 8) {
            nbits -= 8;
            if (o >= *outLen) return SPC_E_BUFFER;
            out[o++] = (unsigned char)(bits >> nbits);
        }
    }
    if (o == 0 || pad > 2) return SPC_E_PEM;
    *outLen = o;
    return 0;
}
