/* Stands in for crypt32.dll of Windows CE: CertOpenStore, CertEnumCertificatesInStore,
 * CertGetNameString, CertCloseStore over Mono's per-user certificate stores
 * ($XDG_CONFIG_HOME or ~/.config, then .mono/certs/Trust, My, CA; filled with `certmgr`).
 * The system stores "ROOT", "MY" and "CA" map to Trust, My and CA; each *.cer file there is a
 * DER certificate, parsed with OpenSSL's libcrypto. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <errno.h>
#include <stdio.h>
#include <dirent.h>
#include <openssl/x509.h>

#define CERT_NAME_SIMPLE_DISPLAY_TYPE 4
#define CERT_NAME_FRIENDLY_DISPLAY_TYPE 5
#define CERT_NAME_ISSUER_FLAG 0x1

typedef struct {
    size_t count;
    uint8_t **der;
    uint32_t *len;
} Store;

/* CERT_CONTEXT as a 64-bit caller lays it out, then what the stand-in keeps to go on. */
typedef struct {
    uint32_t dwCertEncodingType;
    uint8_t *pbCertEncoded;
    uint32_t cbCertEncoded;
    void *pCertInfo;
    void *hCertStore;
    size_t index;
} CertContext;

static int by_name(const struct dirent **a, const struct dirent **b)
{
    return strcmp((*a)->d_name, (*b)->d_name);
}

/* The store name arrives as UTF-8 or, with a Unicode marshalling, as UTF-16. */
static void store_name(const uint8_t *para, char *out, size_t size)
{
    size_t i = 0;
    int wide = para[0] && !para[1];
    for (; i + 1 < size && para[wide ? 2 * i : i]; i++) out[i] = (char)para[wide ? 2 * i : i];
    out[i] = 0;
}

void *CertOpenStore(int32_t provider, uint32_t encoding, void *prov, uint32_t flags, const void *para)
{
    (void)provider; (void)encoding; (void)prov; (void)flags;
    char name[16], path[4096];
    const char *dir;
    if (!para) { errno = EINVAL; return NULL; }
    store_name(para, name, sizeof name);
    if (!strcasecmp(name, "ROOT")) dir = "Trust";
    else if (!strcasecmp(name, "MY")) dir = "My";
    else if (!strcasecmp(name, "CA")) dir = "CA";
    else { errno = ENOENT; return NULL; }

    const char *config = getenv("XDG_CONFIG_HOME"), *home = getenv("HOME");
    if (config && *config) snprintf(path, sizeof path, "%s/.mono/certs/%s", config, dir);
    else snprintf(path, sizeof path, "%s/.config/.mono/certs/%s", home ? home : "", dir);

    Store *s = calloc(1, sizeof *s);
    struct dirent **list;
    int n = scandir(path, &list, NULL, by_name);
    for (int i = 0; i < n; i++) {
        size_t l = strlen(list[i]->d_name);
        char file[8192];
        FILE *f;
        if (l > 4 && !strcasecmp(list[i]->d_name + l - 4, ".cer")) {
            snprintf(file, sizeof file, "%s/%s", path, list[i]->d_name);
            if ((f = fopen(file, "rb"))) {
                fseek(f, 0, SEEK_END);
                long size = ftell(f);
                rewind(f);
                uint8_t *der = size > 0 ? malloc((size_t)size) : NULL;
                const uint8_t *p = der;
                X509 *x = NULL;
                if (der && fread(der, 1, (size_t)size, f) == (size_t)size && (x = d2i_X509(NULL, &p, size))) {
                    s->der = realloc(s->der, (s->count + 1) * sizeof *s->der);
                    s->len = realloc(s->len, (s->count + 1) * sizeof *s->len);
                    s->der[s->count] = der;
                    s->len[s->count++] = (uint32_t)size;
                } else {
                    free(der);
                }
                X509_free(x);
                fclose(f);
            }
        }
        free(list[i]);
    }
    if (n >= 0) free(list);
    return s;
}

static void free_context(CertContext *c)
{
    if (!c) return;
    free(c->pbCertEncoded);
    free(c);
}

void *CertEnumCertificatesInStore(void *store, void *prev)
{
    Store *s = store;
    CertContext *p = prev;
    size_t next = p ? p->index + 1 : 0;
    free_context(p);
    if (!s || next >= s->count) { errno = ENOENT; return NULL; }
    CertContext *c = calloc(1, sizeof *c);
    c->dwCertEncodingType = 1; /* X509_ASN_ENCODING */
    c->pbCertEncoded = malloc(s->len[next]);
    memcpy(c->pbCertEncoded, s->der[next], s->len[next]);
    c->cbCertEncoded = s->len[next];
    c->hCertStore = s;
    c->index = next;
    return c;
}

/* The text of the first entry with this attribute in the name, as UTF-8. */
static int name_entry(X509_NAME *name, int nid, unsigned char **out)
{
    int i = X509_NAME_get_index_by_NID(name, nid, -1);
    if (i < 0) return -1;
    return ASN1_STRING_to_UTF8(out, X509_NAME_ENTRY_get_data(X509_NAME_get_entry(name, i)));
}

uint32_t CertGetNameString(void *context, uint32_t type, uint32_t flags, void *param, char *psz, uint32_t cch)
{
    CertContext *c = context;
    unsigned char *text = NULL;
    int len = -1;
    (void)param;
    if (c && (type == CERT_NAME_SIMPLE_DISPLAY_TYPE || type == CERT_NAME_FRIENDLY_DISPLAY_TYPE)) {
        const uint8_t *p = c->pbCertEncoded;
        X509 *x = d2i_X509(NULL, &p, c->cbCertEncoded);
        if (x) {
            X509_NAME *name = flags & CERT_NAME_ISSUER_FLAG ? X509_get_issuer_name(x) : X509_get_subject_name(x);
            if ((len = name_entry(name, NID_commonName, &text)) < 0)
                len = name_entry(name, NID_organizationName, &text);
            X509_free(x);
        }
    }
    if (len < 0) len = 0;
    if (!psz || !cch) {
        OPENSSL_free(text);
        return (uint32_t)len + 1;
    }
    if ((uint32_t)len > cch - 1) {
        len = (int)cch - 1;
        while (len > 0 && (text[len] & 0xc0) == 0x80) len--; /* keep whole UTF-8 characters */
    }
    if (len) memcpy(psz, text, (size_t)len);
    psz[len] = 0;
    OPENSSL_free(text);
    return (uint32_t)len + 1;
}

int32_t CertCloseStore(void *store, uint32_t flags)
{
    Store *s = store;
    (void)flags;
    if (!s) return 1;
    for (size_t i = 0; i < s->count; i++) free(s->der[i]);
    free(s->der);
    free(s->len);
    free(s);
    return 1;
}
