/* Stands in for iphlpapi.dll of Windows CE: IcmpCreateFile, IcmpSendEcho, IcmpCloseHandle.
 * A real ICMP echo over a raw socket (the programs run as root), waiting up to the given
 * timeout and returning the number of echo replies (0 or 1). On loopback the raw socket also
 * reads back the request itself, so only an echo reply (type 0) with our id and sequence counts.
 * The reply buffer gets an ICMP_ECHO_REPLY (64-bit layout) followed by the echoed data. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <time.h>
#include <unistd.h>
#include <poll.h>
#include <sys/socket.h>
#include <netinet/in.h>

#define INVALID_HANDLE ((void *)(intptr_t)-1)

typedef struct {
    int fd;
} IcmpHandle;

/* ICMP_ECHO_REPLY as a 64-bit Windows caller lays it out. */
typedef struct {
    uint32_t Address;
    uint32_t Status;
    uint32_t RoundTripTime;
    uint16_t DataSize;
    uint16_t Reserved;
    void *Data;
    struct { uint8_t Ttl, Tos, Flags, OptionsSize; void *OptionsData; } Options;
} IcmpEchoReply;

static uint16_t checksum(const uint8_t *p, size_t n)
{
    uint32_t sum = 0;
    for (; n > 1; p += 2, n -= 2) sum += (uint32_t)p[0] << 8 | p[1];
    if (n) sum += (uint32_t)p[0] << 8;
    while (sum >> 16) sum = (sum & 0xffff) + (sum >> 16);
    return htons((uint16_t)~sum);
}

static int64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

void *IcmpCreateFile(void)
{
    int fd = socket(AF_INET, SOCK_RAW, IPPROTO_ICMP);
    if (fd < 0) return INVALID_HANDLE;
    IcmpHandle *h = malloc(sizeof *h);
    h->fd = fd;
    return h;
}

uint32_t IcmpSendEcho(void *handle, uint32_t dest, const void *data, int16_t size, void *options,
                      void *reply, uint32_t replySize, uint32_t timeout)
{
    static uint16_t next_seq;
    IcmpHandle *h = handle;
    (void)options;
    if (!h || handle == INVALID_HANDLE || size < 0) { errno = EINVAL; return 0; }
    if (replySize < sizeof(IcmpEchoReply) + (uint32_t)size + 8) { errno = ENOBUFS; return 0; }

    uint16_t id = (uint16_t)(getpid() ^ (uintptr_t)h);
    uint16_t seq = __atomic_add_fetch(&next_seq, 1, __ATOMIC_RELAXED);
    size_t len = 8 + (size_t)size;
    uint8_t *pkt = calloc(1, len);
    pkt[0] = 8; /* echo request */
    memcpy(pkt + 4, &id, 2);
    memcpy(pkt + 6, &seq, 2);
    if (size) memcpy(pkt + 8, data, (size_t)size);
    uint16_t sum = checksum(pkt, len);
    memcpy(pkt + 2, &sum, 2);

    struct sockaddr_in to = { .sin_family = AF_INET, .sin_addr.s_addr = dest };
    int64_t start = now_ms(), deadline = start + timeout;
    ssize_t sent = sendto(h->fd, pkt, len, 0, (struct sockaddr *)&to, sizeof to);
    free(pkt);
    if (sent < 0) return 0;

    uint8_t buf[65536];
    for (;;) {
        int64_t left = deadline - now_ms();
        if (left <= 0) break;
        struct pollfd p = { .fd = h->fd, .events = POLLIN };
        if (poll(&p, 1, (int)left) <= 0) continue;
        struct sockaddr_in from;
        socklen_t fromlen = sizeof from;
        ssize_t n = recvfrom(h->fd, buf, sizeof buf, 0, (struct sockaddr *)&from, &fromlen);
        if (n < 20) continue;
        size_t ihl = (size_t)(buf[0] & 0x0f) * 4;
        if ((size_t)n < ihl + 8) continue;
        const uint8_t *icmp = buf + ihl;
        if (icmp[0] != 0 || memcmp(icmp + 4, &id, 2) || memcmp(icmp + 6, &seq, 2)) continue;

        size_t got = (size_t)n - ihl - 8;
        if (got > (size_t)size) got = (size_t)size;
        IcmpEchoReply *r = reply;
        memset(r, 0, sizeof *r);
        r->Address = from.sin_addr.s_addr;
        r->Status = 0; /* IP_SUCCESS */
        r->RoundTripTime = (uint32_t)(now_ms() - start);
        r->DataSize = (uint16_t)got;
        r->Data = (uint8_t *)reply + sizeof *r;
        r->Options.Ttl = buf[8];
        r->Options.Tos = buf[1];
        r->Options.Flags = (uint8_t)(buf[6] >> 5);
        memcpy(r->Data, icmp + 8, got);
        return 1;
    }
    errno = ETIMEDOUT;
    return 0;
}

int32_t IcmpCloseHandle(void *handle)
{
    IcmpHandle *h = handle;
    if (!h || handle == INVALID_HANDLE) { errno = EINVAL; return 0; }
    close(h->fd);
    free(h);
    return 1;
}
