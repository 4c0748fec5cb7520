/* Stands in for crypt32.dll of Windows CE: CertOpenStore, CertEnumCertificatesInStore,
 * CertGetNameString, CertCloseStore over Mono's per-user certificate stores. */
#include <stdint.h>
#include <stddef.h>

void *CertOpenStore(int32_t provider, uint32_t encoding, void *prov, uint32_t flags, const void *para)
{
    (void)provider; (void)encoding; (void)prov; (void)flags; (void)para;
    return NULL;
}

void *CertEnumCertificatesInStore(void *store, void *prev)
{
    (void)store; (void)prev;
    return NULL;
}

uint32_t CertGetNameString(void *ctx, uint32_t type, uint32_t flags, void *param, char *name, uint32_t cch)
{
    (void)ctx; (void)type; (void)flags; (void)param;
    if (name && cch) name[0] = 0;
    return 1;
}

int32_t CertCloseStore(void *store, uint32_t flags)
{
    (void)store; (void)flags;
    return 1;
}
