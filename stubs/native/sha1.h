/* SHA-1 and hex helpers shared by the native stand-ins in this folder (not a stand-in itself). */
#ifndef STUB_SHA1_H
#define STUB_SHA1_H
#include <stddef.h>

typedef struct { unsigned int h[5]; unsigned long long len; unsigned char buf[64]; size_t n; } sha1_ctx;

void sha1_init(sha1_ctx *c);
void sha1_update(sha1_ctx *c, const void *data, size_t len);
void sha1_final(sha1_ctx *c, unsigned char out[20]);
void sha1(const void *data, size_t len, unsigned char out[20]);
/* Writes 2*len uppercase hex characters and a terminating NUL. */
void hex_upper(const unsigned char *in, size_t len, char *out);
/* Parses hex (either case) into out; returns the byte count, or -1 on an odd length or a bad character. */
long hex_parse(const char *in, unsigned char *out, size_t cap);

#endif
