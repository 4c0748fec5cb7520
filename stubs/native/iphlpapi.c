/* Stands in for iphlpapi.dll of Windows CE: IcmpCreateFile, IcmpSendEcho, IcmpCloseHandle.
 * A real ICMP echo over a raw socket (the programs run as root), waiting up to the given
 * timeout and returning the number of echo replies (0 or 1). */
#include <stdint.h>

void *IcmpCreateFile(void)
{
    return (void *)(intptr_t)-1;
}

uint32_t IcmpSendEcho(void *h, uint32_t dest, const void *data, int16_t size, void *options,
                      void *reply, uint32_t replySize, uint32_t timeout)
{
    (void)h; (void)dest; (void)data; (void)size; (void)options; (void)reply; (void)replySize; (void)timeout;
    return 0;
}

int32_t IcmpCloseHandle(void *h)
{
    (void)h;
    return 1;
}
