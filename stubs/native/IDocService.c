/*
 * Stand-in for IDocService.dll, the document-service client that
 * TORDALOR/src/IDocService/IDocService.cs calls through DllImport. Built as libIDocService.so,
 * the name Mono probes for "IDocService.dll".
 *
 * Every call reads the wrapper's request XML and answers a <response> holding retcode 000 and the
 * fields the wrapper reads, or retcode 001 and a retmessage saying why the request cannot be done.
 * Each text field appears once, as the wrapper flattens the reply into a Hashtable.
 *
 * - getDigest keeps the document (by filename) and answers the SHA-1 of its bytes in uppercase hex.
 *   doSign writes that document to signedPdfPath followed by a signature block (filename, digest,
 *   signer certificate, signature value) and a closing %%EOF.
 * - PdfCheck checks the PDF header and trailer, bytes per page against validPageSize and, when
 *   asked, that a signature block's digest still matches the bytes before it. PdfView only checks
 *   that the document is a PDF (there is no viewer).
 * - GetPdfThumb draws a PGM grey-scale picture of maxSize x maxSize pixels sampled from the
 *   document's bytes (jpgQuality is not used).
 * - The server is a folder, $IDOC_STORE or /tmp/idoc_store, with one sub-folder per assono:
 *   doUpload copies into it, doDownload copies out of it, Revoke deletes, ExistsCheck lists.
 *   These need a Login first; GetTransTaskStatus reports the last upload or download.
 * - SetDebugMode "1" appends every request and reply to LogsPath/idoc_debug.log.
 *
 * Returned strings live in a buffer owned here, valid until the next call.
 */
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include "sha1.h"

/* ---------- reply buffer ---------- */
static char *out;
static size_t out_len, out_cap;

static void out_add(const char *s, size_t n)
{
    if (out_len + n + 1 > out_cap) {
        out_cap = (out_len + n + 1) * 2;
        out = realloc(out, out_cap);
    }
    memcpy(out + out_len, s, n);
    out_len += n;
    out[out_len] = 0;
}

static void out_str(const char *s) { out_add(s, strlen(s)); }

static void out_esc(const char *s)
{
    for (; s && *s; s++) {
        switch (*s) {
        case '&': out_str("&amp;"); break;
        case '<': out_str("&lt;"); break;
        case '>': out_str("&gt;"); break;
        case '"': out_str("&quot;"); break;
        default: out_add(s, 1);
        }
    }
}

static void out_begin(const char *code, const char *msg)
{
    out_len = 0;
    out_str("<response><retcode>");
    out_str(code);
    out_str("</retcode><retmessage>");
    out_esc(msg);
    out_str("</retmessage>");
}

static void out_field(const char *name, const char *value)
{
    out_str("<"); out_str(name); out_str(">");
    out_esc(value);
    out_str("</"); out_str(name); out_str(">");
}

static void out_fieldf(const char *name, const char *fmt, ...)
{
    char buf[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    out_field(name, buf);
}

static void fail(const char *fmt, ...)
{
    char buf[2048];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    out_begin("001", buf);
}

/* ---------- debug log ---------- */
static int debug_on;
static char debug_path[1024];

static char *done(const char *op, const char *request)
{
    out_str("</response>");
    if (debug_on) {
        char path[1100];
        FILE *f;
        snprintf(path, sizeof path, "%s/idoc_debug.log", debug_path);
        if ((f = fopen(path, "a")) != NULL) {
            fprintf(f, "[%s]\n%s\n%s\n", op, request ? request : "", out);
            fclose(f);
        }
    }
    return out;
}

/* ---------- request XML ---------- */
static char *xml_unescape(const char *s, size_t n)
{
    char *r = malloc(n + 1), *o = r;
    size_t i = 0;
    while (i < n) {
        if (s[i] == '&') {
            const char *semi = memchr(s + i, ';', n - i);
            if (semi) {
                size_t len = (size_t)(semi - (s + i)) + 1;
                if (len == 5 && !strncmp(s + i, "&amp;", 5)) { *o++ = '&'; i += 5; continue; }
                if (len == 4 && !strncmp(s + i, "&lt;", 4)) { *o++ = '<'; i += 4; continue; }
                if (len == 4 && !strncmp(s + i, "&gt;", 4)) { *o++ = '>'; i += 4; continue; }
                if (len == 6 && !strncmp(s + i, "&quot;", 6)) { *o++ = '"'; i += 6; continue; }
                if (len == 6 && !strncmp(s + i, "&apos;", 6)) { *o++ = '\''; i += 6; continue; }
                if (s[i + 1] == '#') {
                    unsigned long cp = s[i + 2] == 'x' ? strtoul(s + i + 3, NULL, 16) : strtoul(s + i + 2, NULL, 10);
                    if (cp < 0x80) *o++ = (char)cp;
                    else if (cp < 0x800) { *o++ = (char)(0xC0 | cp >> 6); *o++ = (char)(0x80 | (cp & 63)); }
                    else { *o++ = (char)(0xE0 | cp >> 12); *o++ = (char)(0x80 | (cp >> 6 & 63)); *o++ = (char)(0x80 | (cp & 63)); }
                    i += len;
                    continue;
                }
            }
        }
        *o++ = s[i++];
    }
    *o = 0;
    return r;
}

/* Text of the first <name> element ("" when empty), or NULL when there is none. malloc'd. */
static char *xml_text(const char *xml, const char *name)
{
    size_t n = strlen(name);
    const char *p = xml;
    while (p && (p = strchr(p, '<')) != NULL) {
        p++;
        if (strncmp(p, name, n) == 0 && (p[n] == '>' || p[n] == ' ' || p[n] == '/')) {
            const char *gt = strchr(p, '>'), *end;
            if (gt == NULL) return NULL;
            if (gt[-1] == '/') return strdup("");
            if ((end = strstr(gt + 1, "</")) == NULL) return NULL;
            return xml_unescape(gt + 1, (size_t)(end - gt - 1));
        }
    }
    return NULL;
}

/* Attribute of the tag that starts at tag, or NULL. malloc'd. */
static char *xml_attr(const char *tag, const char *name)
{
    const char *gt = strchr(tag, '>'), *p = tag;
    size_t n = strlen(name);
    while ((p = strstr(p, name)) != NULL && (!gt || p < gt)) {
        if (p[-1] == ' ' && p[n] == '=' && p[n + 1] == '"') {
            const char *v = p + n + 2, *q = strchr(v, '"');
            return q ? xml_unescape(v, (size_t)(q - v)) : NULL;
        }
        p += n;
    }
    return NULL;
}

static int yes(const char *v) { return v && (!strcmp(v, "Y") || !strcmp(v, "1")); }

/* ---------- files ---------- */
static unsigned char *read_file(const char *path, size_t *len)
{
    FILE *f;
    unsigned char *data;
    long size;
    if (path == NULL || *path == 0 || (f = fopen(path, "rb")) == NULL) return NULL;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(size > 0 ? (size_t)size : 1);
    *len = fread(data, 1, (size_t)(size > 0 ? size : 0), f);
    fclose(f);
    return data;
}

static int write_file(const char *path, const void *a, size_t alen, const void *b, size_t blen)
{
    FILE *f = fopen(path, "wb");
    int ok;
    if (f == NULL) return -1;
    ok = fwrite(a, 1, alen, f) == alen && (blen == 0 || fwrite(b, 1, blen, f) == blen);
    return (fclose(f) == 0 && ok) ? 0 : -1;
}

static const unsigned char *find(const unsigned char *data, size_t len, const char *what, size_t from)
{
    size_t n = strlen(what), i;
    for (i = from; i + n <= len; i++)
        if (memcmp(data + i, what, n) == 0) return data + i;
    return NULL;
}

static int is_pdf(const unsigned char *data, size_t len) { return len >= 5 && memcmp(data, "%PDF-", 5) == 0; }

static int page_count(const unsigned char *data, size_t len)
{
    int pages = 0;
    size_t i = 0;
    const unsigned char *p;
    while ((p = find(data, len, "/Type", i)) != NULL) {
        size_t j = (size_t)(p - data) + 5;
        while (j < len && (data[j] == ' ' || data[j] == '\r' || data[j] == '\n')) j++;
        if (j + 5 <= len && memcmp(data + j, "/Page", 5) == 0 && (j + 5 == len || data[j + 5] != 's')) pages++;
        i = j;
    }
    return pages;
}

static void sha1_hex(const unsigned char *data, size_t len, char hex[41])
{
    unsigned char d[20];
    sha1(data, len, d);
    hex_upper(d, 20, hex);
}

/* ---------- session state ---------- */
static char *login_ticket;

struct pending {
    char *filename, *cert, *signdatetime, *filetypecode, *filetype;
    unsigned char *data;
    size_t len;
    char digest[41];
    struct pending *next;
};
static struct pending *pendings;

static char task_code[8], task_msg[512];
static unsigned char *thumb;
static size_t thumb_len;

static const char *store_dir(void)
{
    const char *d = getenv("IDOC_STORE");
    return d && *d ? d : "/tmp/idoc_store";
}

/* <store>/<assono>/<base name of fileName>; creates the folders. */
static void store_path(const char *assono, const char *fileName, char *path, size_t cap)
{
    const char *base = strrchr(fileName, '/');
    base = base ? base + 1 : fileName;
    mkdir(store_dir(), 0777);
    snprintf(path, cap, "%s/%s", store_dir(), assono);
    mkdir(path, 0777);
    snprintf(path, cap, "%s/%s/%s", store_dir(), assono, base);
}

static int need_login(void)
{
    if (login_ticket) return 0;
    fail("用户未登录");
    return -1;
}

/* ---------- login ---------- */
char *idocLogin(const char *xml)
{
    char *ticket = xml_text(xml, "ticketUrl");
    if (strstr(xml, "optype=\"login\"") == NULL) fail("不是登录请求");
    else if (ticket == NULL || *ticket == 0) fail("ticketUrl为空");
    else {
        free(login_ticket);
        login_ticket = ticket;
        ticket = NULL;
        out_begin("000", "登录成功");
    }
    free(ticket);
    return done("login", xml);
}

char *idocLoginCheck(void)
{
    if (login_ticket) { out_begin("000", "已登录"); out_field("ticketUrl", login_ticket); }
    else fail("未登录");
    return done("loginCheck", NULL);
}

char *idocLogout(void)
{
    if (login_ticket) { free(login_ticket); login_ticket = NULL; out_begin("000", "已注销"); }
    else fail("未登录");
    return done("logout", NULL);
}

/* ---------- view / check ---------- */
static void pdf_view(const char *xml, const unsigned char *data, size_t len)
{
    char *name = xml_text(xml, "fileName");
    if (!is_pdf(data, len)) fail("不是有效的PDF文件:%s", name ? name : "");
    else {
        out_begin("000", "已打开");
        out_fieldf("pageCount", "%d", page_count(data, len));
        out_fieldf("fileSize", "%lu", (unsigned long)len);
    }
    free(name);
}

char *idocPdfViewFile(const char *xml, const char *path)
{
    size_t len;
    unsigned char *data = read_file(path, &len);
    if (data == NULL) fail("文件不存在或无法读取:%s", path ? path : "");
    else pdf_view(xml, data, len);
    free(data);
    return done("pdfView", xml);
}

char *idocPdfViewStream(const char *xml, const unsigned char *buf, int size)
{
    if (buf == NULL || size <= 0) fail("文件流为空");
    else pdf_view(xml, buf, (size_t)size);
    return done("pdfView", xml);
}

static void pdf_check(const char *xml, const unsigned char *data, size_t len)
{
    char *checkSign = xml_text(xml, "checkSign"), *checkValid = xml_text(xml, "checkValid"), *pageSize = xml_text(xml, "validPageSize");
    int pages = page_count(data, len);
    long maxPerPage = pageSize ? atol(pageSize) : 0;
    out_begin("000", "检查完成");
    out_fieldf("pageCount", "%d", pages);
    if (yes(checkValid)) {
        const char *msg = NULL;
        char buf[128];
        if (!is_pdf(data, len)) msg = "不是有效的PDF文件";
        else if (find(data, len, "%%EOF", 0) == NULL) msg = "PDF文件不完整";
        else if (maxPerPage > 0 && len / (size_t)(pages > 0 ? pages : 1) > (size_t)maxPerPage) {
            snprintf(buf, sizeof buf, "PDF文件每页大小超过%ld字节", maxPerPage);
            msg = buf;
        }
        out_field("validStatus", msg ? "0" : "1");
        out_field("validMsg", msg ? msg : "有效");
    }
    if (yes(checkSign)) {
        const unsigned char *block = NULL, *p, *d;
        size_t from = 0;
        char hex[41];
        while ((p = find(data, len, "\n%IDOC-SIGN ", from)) != NULL) { block = p; from = (size_t)(p - data) + 1; }
        if (block == NULL) { out_field("signStatus", "0"); out_field("signMsg", "未签章"); }
        else {
            d = find(data, len, "\n%IDOC-DIGEST ", (size_t)(block - data));
            sha1_hex(data, (size_t)(block - data), hex);
            if (d && (size_t)(d - data) + 14 + 40 <= len && memcmp(d + 14, hex, 40) == 0) {
                out_field("signStatus", "1"); out_field("signMsg", "签章有效");
            } else {
                out_field("signStatus", "0"); out_field("signMsg", "签章后文件被修改");
            }
        }
    }
    free(checkSign); free(checkValid); free(pageSize);
}

char *idocPdfCheckFile(const char *xml, const char *path)
{
    size_t len;
    unsigned char *data = read_file(path, &len);
    if (data == NULL) fail("文件不存在或无法读取:%s", path ? path : "");
    else pdf_check(xml, data, len);
    free(data);
    return done("pdfCheck", xml);
}

char *idocPdfCheckStream(const char *xml, const unsigned char *buf, int size)
{
    if (buf == NULL || size <= 0) fail("文件流为空");
    else pdf_check(xml, buf, (size_t)size);
    return done("pdfCheck", xml);
}

/* ---------- digest / sign ---------- */
static struct pending *find_pending(const char *filename)
{
    struct pending *p;
    for (p = pendings; p; p = p->next)
        if (!strcmp(p->filename, filename)) return p;
    return NULL;
}

/* Takes ownership of data. */
static void get_digest(const char *xml, unsigned char *data, size_t len)
{
    char *cert = xml_text(xml, "cert"), *filename = xml_text(xml, "filename");
    struct pending *p;
    if (cert == NULL || *cert == 0) fail("证书为空");
    else if (filename == NULL || *filename == 0) fail("文件名为空");
    else if (!is_pdf(data, len)) fail("不是有效的PDF文件:%s", filename);
    else {
        if ((p = find_pending(filename)) == NULL) {
            p = calloc(1, sizeof *p);
            p->filename = filename;
            filename = NULL;
            p->next = pendings;
            pendings = p;
        } else {
            free(p->cert); free(p->signdatetime); free(p->filetypecode); free(p->filetype); free(p->data);
        }
        p->cert = cert;
        cert = NULL;
        p->signdatetime = xml_text(xml, "signdatetime");
        p->filetypecode = xml_text(xml, "filetypecode");
        p->filetype = xml_text(xml, "filetype");
        p->data = data;
        p->len = len;
        data = NULL;
        sha1_hex(p->data, p->len, p->digest);
        out_begin("000", "取摘要成功");
        out_field("digest", p->digest);
    }
    free(cert); free(filename); free(data);
}

char *idocGetDigestFile(const char *xml, const char *path)
{
    size_t len;
    unsigned char *data = read_file(path, &len);
    if (data == NULL) fail("文件不存在或无法读取:%s", path ? path : "");
    else get_digest(xml, data, len);
    return done("getDigest", xml);
}

char *idocGetDigestStream(const char *xml, const unsigned char *buf, int size)
{
    if (buf == NULL || size <= 0) fail("文件流为空");
    else {
        unsigned char *data = malloc((size_t)size);
        memcpy(data, buf, (size_t)size);
        get_digest(xml, data, (size_t)size);
    }
    return done("getDigest", xml);
}

char *idocDoSign(const char *xml)
{
    char *filename = xml_text(xml, "filename"), *path = xml_text(xml, "signedPdfPath"), *sign = xml_text(xml, "sign");
    struct pending *p = filename ? find_pending(filename) : NULL;
    unsigned char tmp[4096];
    if (p == NULL) fail("没有该文件的摘要，请先取摘要:%s", filename ? filename : "");
    else if (sign == NULL || *sign == 0 || hex_parse(sign, tmp, sizeof tmp) < 0) fail("签名值为空或格式错误");
    else if (path == NULL || *path == 0) fail("签章文件路径为空");
    else {
        size_t blen = strlen(p->filename) + strlen(p->cert) + strlen(sign) + 512
                      + strlen(p->signdatetime ? p->signdatetime : "") + strlen(p->filetypecode ? p->filetypecode : "")
                      + strlen(p->filetype ? p->filetype : "");
        char *block = malloc(blen);
        snprintf(block, blen,
                 "\n%%IDOC-SIGN filename=%s signdatetime=%s filetypecode=%s filetype=%s\n%%IDOC-DIGEST %s\n"
                 "%%IDOC-CERT %s\n%%IDOC-SIGNVALUE %s\n%%%%EOF\n",
                 p->filename, p->signdatetime ? p->signdatetime : "", p->filetypecode ? p->filetypecode : "",
                 p->filetype ? p->filetype : "", p->digest, p->cert, sign);
        if (write_file(path, p->data, p->len, block, strlen(block)) != 0) fail("无法写入签章文件:%s(%s)", path, strerror(errno));
        else { out_begin("000", "签章成功"); out_field("signedPdfPath", path); }
        free(block);
    }
    free(filename); free(path); free(sign);
    return done("doSign", xml);
}

/* ---------- server ---------- */
static void set_task(const char *code, const char *msg)
{
    snprintf(task_code, sizeof task_code, "%s", code);
    snprintf(task_msg, sizeof task_msg, "%s", msg);
}

/* op: 'u' upload, 'd' download, 'r' revoke. */
static void transfer(const char *xml, char op)
{
    char *assono = xml_text(xml, "assono"), *replace = xml_text(xml, "replace");
    const char *tag = strstr(xml, "<pdflist");
    int count = 0;
    char path[2048], msg[256];
    if (need_login() != 0) goto end;
    if (assono == NULL || *assono == 0) { fail("assono为空"); goto end; }
    while (tag && (tag = strstr(tag + 1, "<file ")) != NULL) {
        char *name = xml_attr(tag, "fileName"), *local = xml_attr(tag, "pdfFilePath");
        unsigned char *data = NULL;
        size_t len = 0;
        int err = 0;
        struct stat st;
        if (name == NULL || *name == 0) { fail("文件名为空"); err = 1; }
        else {
            store_path(assono, name, path, sizeof path);
            if (op == 'u') {
                if ((data = read_file(local, &len)) == NULL) { fail("文件不存在或无法读取:%s", local ? local : ""); err = 1; }
                else if (stat(path, &st) == 0 && !yes(replace)) { fail("服务器上已有该文件:%s", name); err = 1; }
                else if (write_file(path, data, len, NULL, 0) != 0) { fail("上传失败:%s", name); err = 1; }
            } else if (op == 'd') {
                if ((data = read_file(path, &len)) == NULL) { fail("服务器上没有该文件:%s", name); err = 1; }
                else if (local == NULL || write_file(local, data, len, NULL, 0) != 0) { fail("无法写入本地文件:%s", local ? local : ""); err = 1; }
                if (err) set_task("012", "文件下载失败");
            } else if (remove(path) != 0) { fail("服务器上没有该文件:%s", name); err = 1; }
        }
        free(name); free(local); free(data);
        if (err) goto end;
        count++;
    }
    snprintf(msg, sizeof msg, "%s%d个文件", op == 'u' ? "已上传" : op == 'd' ? "已下载" : "已撤销", count);
    if (op != 'r') set_task("000", msg);
    out_begin("000", msg);
    out_fieldf("fileCount", "%d", count);
end:
    free(assono); free(replace);
}

char *idocUpLoad(const char *xml)   { transfer(xml, 'u'); return done("upload", xml); }
char *idocDownLoad(const char *xml) { transfer(xml, 'd'); return done("download", xml); }
char *idocRevoke(const char *xml)   { transfer(xml, 'r'); return done("revoke", xml); }

char *idocExistsCheck(const char *xml)
{
    char *assono = xml_text(xml, "assono");
    const char *tag = strstr(xml, "<pdflist");
    char path[2048], when[32];
    int found = 0;
    struct stat st;
    if (need_login() != 0) goto end;
    if (assono == NULL || *assono == 0) { fail("assono为空"); goto end; }
    out_begin("000", "检查完成");
    out_str("<retdata>");
    while (tag && (tag = strstr(tag + 1, "<file ")) != NULL) {
        char *name = xml_attr(tag, "fileName");
        if (name && *name) {
            store_path(assono, name, path, sizeof path);
            if (stat(path, &st) == 0) {
                strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&st.st_mtime));
                out_str("<file fileName=\""); out_esc(name);
                out_str("\" size=\""); snprintf(path, sizeof path, "%ld", (long)st.st_size); out_str(path);
                out_str("\" xgrq=\""); out_str(when); out_str("\"/>");
                found++;
            }
        }
        free(name);
    }
    out_str("</retdata>");
    out_fieldf("existsCount", "%d", found);
end:
    free(assono);
    return done("existsCheck", xml);
}

char *idocGetTransTaskStatus(const char *xml)
{
    char *showUI = xml_text(xml, "showUI");
    if (task_code[0]) out_begin(task_code, task_msg);
    else out_begin("000", "没有传输任务");
    out_field("showUI", showUI ? showUI : "");
    free(showUI);
    return done("getTransTaskStatus", xml);
}

char *idocGetClientVersion(void)
{
    out_begin("000", "");
    out_field("version", "IDocService stand-in 1.0");
    return done("getClientVersion", NULL);
}

/* ---------- thumbnails ---------- */
static unsigned char *make_thumb(const char *xml, const unsigned char *data, size_t len, size_t *tlen)
{
    char *max = xml_text(xml, "maxSize");
    int side = max ? atoi(max) : 64, head;
    size_t i, n;
    unsigned char *img;
    free(max);
    if (side < 8) side = 8;
    if (side > 256) side = 256;
    n = (size_t)side * (size_t)side;
    img = malloc(n + 32);
    head = snprintf((char *)img, 32, "P5\n%d %d\n255\n", side, side);
    for (i = 0; i < n; i++) img[head + i] = data[i * len / n];
    *tlen = (size_t)head + n;
    return img;
}

char *idocGetPdfThumbFile(const char *xml, const char *path)
{
    size_t len, tlen;
    unsigned char *data = read_file(path, &len), *img;
    char *thumbPath = xml_text(xml, "thumbPath");
    if (data == NULL) fail("文件不存在或无法读取:%s", path ? path : "");
    else if (!is_pdf(data, len)) fail("不是有效的PDF文件:%s", path);
    else if (thumbPath == NULL || *thumbPath == 0) fail("缩略图路径为空");
    else {
        img = make_thumb(xml, data, len, &tlen);
        if (write_file(thumbPath, img, tlen, NULL, 0) != 0) fail("无法写入缩略图:%s", thumbPath);
        else { out_begin("000", "缩略图已生成"); out_fieldf("thumbLength", "%lu", (unsigned long)tlen); }
        free(img);
    }
    free(data); free(thumbPath);
    return done("getPdfThumb", xml);
}

char *idocGetPdfThumbStream(const char *xml, const unsigned char *buf, int size)
{
    if (buf == NULL || size <= 0) fail("文件流为空");
    else if (!is_pdf(buf, (size_t)size)) fail("不是有效的PDF文件");
    else {
        free(thumb);
        thumb = make_thumb(xml, buf, (size_t)size, &thumb_len);
        out_begin("000", "缩略图已生成");
        out_fieldf("thumbLength", "%lu", (unsigned long)thumb_len);
    }
    return done("getPdfThumb", xml);
}

char *idocGetPdfThumbResponse(unsigned char *buf, int size)
{
    if (thumb == NULL) fail("没有待取的缩略图");
    else if (buf == NULL || size < 0 || (size_t)size < thumb_len) fail("缓冲区小于缩略图长度%lu", (unsigned long)thumb_len);
    else {
        memcpy(buf, thumb, thumb_len);
        free(thumb);
        thumb = NULL;
        out_begin("000", "缩略图已返回");
    }
    return done("getPdfThumbResponse", NULL);
}

/* ---------- debug mode ---------- */
char *idocSetDebugMode(const char *mode, const char *logsPath)
{
    if (mode && !strcmp(mode, "0")) { debug_on = 0; out_begin("000", "日志已关闭"); }
    else if (!yes(mode)) fail("debugMode只能是0或1");
    else if (logsPath == NULL || *logsPath == 0 || strlen(logsPath) >= sizeof debug_path) fail("日志路径为空或太长");
    else {
        mkdir(logsPath, 0777);
        strcpy(debug_path, logsPath);
        debug_on = 1;
        out_begin("000", "日志已开启");
        out_field("LogsPath", logsPath);
    }
    return done("setDebugMode", NULL);
}
