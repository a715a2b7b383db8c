/*
 * Stand-in for myepca_demo.dll, the CA signing key that TORDALOR/src/IDocService/IDocService.cs
 * declares (iMyCA_GetCert, iMyCA_DoSignHex). Built as libmyepca_demo.so, the name Mono probes for
 * "myepca_demo.dll".
 *
 * The key opens with keyPin = ctrlId followed by ctrlPin ("EPCA0001" + "12345678"). Its certificate
 * is plain text. A signature is SHA-1 over the certificate followed by the digest bytes, so it is
 * computed from the digest passed in. Returned strings are malloc'd, as Mono frees them.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "sha1.h"

static const char KEY_PIN[] = "EPCA0001" "12345678";
static const char SIGNER_DN[] = "CN=EPCA DEMO SIGNER,O=EPCA DEMO";
static const char CERT[] = "SN=EPCA0001\nSUBJECT=CN=EPCA DEMO SIGNER,O=EPCA DEMO\nISSUER=CN=EPCA DEMO ROOT\n"
                           "NOTBEFORE=20240101000000\nNOTAFTER=20341231235959\n";

/* The certificate text, or "" when keyPin does not open the key. */
char *iMyCA_GetCert(const char *keyPin)
{
    return strdup(keyPin && !strcmp(keyPin, KEY_PIN) ? CERT : "");
}

/* "00x<signature hex>x<signer DN>x<time stamp>x<certificate hex>", or "<code>x<message>" on failure. */
char *iMyCA_DoSignHex(const char *keyPin, const char *hexDigest)
{
    unsigned char digest[512], sig[20];
    char sigHex[41], stamp[16], *certHex, *r;
    long n;
    sha1_ctx c;
    time_t t = time(NULL);
    if (keyPin == NULL || strcmp(keyPin, KEY_PIN) != 0) return strdup("01x密钥口令错误");
    if (hexDigest == NULL || *hexDigest == 0 || (n = hex_parse(hexDigest, digest, sizeof digest)) < 0)
        return strdup("02x摘要不是HEX编码");
    sha1_init(&c);
    sha1_update(&c, CERT, strlen(CERT));
    sha1_update(&c, digest, (size_t)n);
    sha1_final(&c, sig);
    hex_upper(sig, 20, sigHex);
    strftime(stamp, sizeof stamp, "%Y%m%d%H%M%S", localtime(&t));
    certHex = malloc(2 * strlen(CERT) + 1);
    hex_upper((const unsigned char *)CERT, strlen(CERT), certHex);
    r = malloc(strlen(sigHex) + strlen(SIGNER_DN) + strlen(stamp) + strlen(certHex) + 16);
    sprintf(r, "00x%sx%sx%sx%s", sigHex, SIGNER_DN, stamp, certHex);
    free(certHex);
    return r;
}
