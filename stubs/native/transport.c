/* Stand-in transport shared by the native stand-ins: frames over loopback TCP to the stand-in
 * server (see transport.h for the frame layout). */
#include "transport.h"

#include <netdb.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

struct link {
    int fd;
    pthread_t th;
    pthread_mutex_t wlock;
    link_handler handler;
    void *user;
    volatile int closing;
    int detached;
};

const char *link_address(void) { return getenv("MITATIA_STANDIN"); }

static int read_all(int fd, void *p, size_t n) {
    while (n > 0) {
        ssize_t r = recv(fd, p, n, 0);
        if (r <= 0)
            return 0;
        p = (char *)p + r;
        n -= (size_t)r;
    }
    return 1;
}

static uint32_t get32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint16_t get16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }
static void put32(unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static void put16(unsigned char *p, uint16_t v) { p[0] = v; p[1] = v >> 8; }

/* Reads one frame; its strings are copied NUL-terminated into *strs. Both buffers are the
 * caller's to free. */
static int read_frame(int fd, msg_t *m, unsigned char **buf, char **strs) {
    unsigned char hdr[4];
    if (!read_all(fd, hdr, 4))
        return 0;
    uint32_t size = get32(hdr), at = 12;
    if (size < 12)
        return 0;
    unsigned char *b = malloc(size);
    char *s = malloc(size + MSG_STRINGS);
    *buf = b;
    *strs = s;
    if (!b || !s || !read_all(fd, b, size))
        return 0;
    m->type = get16(b);
    for (int i = 0; i < 3; i++)
        m->w[i] = get16(b + 2 + 2 * i);
    m->conv = get32(b + 8);
    for (int i = 0; i < MSG_STRINGS; i++) {
        if (size - at < 4)
            return 0;
        uint32_t n = get32(b + at);
        if (n > size - at - 4)
            return 0;
        memcpy(s, b + at + 4, n);
        s[n] = 0;
        m->s[i] = s;
        s += n + 1;
        at += 4 + n;
    }
    if (size - at < 4)
        return 0;
    m->len = get32(b + at);
    if (m->len > size - at - 4)
        return 0;
    m->data = b + at + 4;
    return 1;
}

static void *reader(void *p) {
    link_t *l = p;
    msg_t m;
    unsigned char *buf = NULL;
    char *strs = NULL;
    for (;;) {
        int ok = read_frame(l->fd, &m, &buf, &strs);
        if (ok && !l->closing)
            l->handler(l->user, &m);
        free(buf);
        free(strs);
        buf = NULL;
        strs = NULL;
        if (!ok || l->closing)
            break;
    }
    if (!l->closing)
        l->handler(l->user, NULL);
    if (l->detached) {
        close(l->fd);
        pthread_mutex_destroy(&l->wlock);
        free(l);
    }
    return NULL;
}

link_t *link_open(link_handler handler, void *user) {
    const char *addr = link_address();
    if (!addr || !strchr(addr, ':'))
        return NULL;
    char host[256];
    const char *colon = strrchr(addr, ':');
    size_t hl = (size_t)(colon - addr);
    if (hl >= sizeof host)
        return NULL;
    memcpy(host, addr, hl);
    host[hl] = 0;

    struct addrinfo hints = {0}, *res;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, colon + 1, &hints, &res) != 0)
        return NULL;
    int fd = socket(res->ai_family, SOCK_STREAM, 0);
    if (fd >= 0 && connect(fd, res->ai_addr, res->ai_addrlen) != 0) {
        close(fd);
        fd = -1;
    }
    freeaddrinfo(res);
    if (fd < 0)
        return NULL;

    link_t *l = calloc(1, sizeof *l);
    l->fd = fd;
    l->handler = handler;
    l->user = user;
    pthread_mutex_init(&l->wlock, NULL);
    if (pthread_create(&l->th, NULL, reader, l) != 0) {
        close(fd);
        pthread_mutex_destroy(&l->wlock);
        free(l);
        return NULL;
    }
    return l;
}

int link_send_parts(link_t *l, uint16_t type, uint32_t conv, const char *s0, const char *s1, uint16_t w0, uint16_t w1,
                    const void *data, uint32_t len) {
    msg_t m = {0};
    m.type = type;
    m.conv = conv;
    m.w[0] = w0;
    m.w[1] = w1;
    m.s[0] = s0;
    m.s[1] = s1;
    m.data = data;
    m.len = data ? len : 0;
    return l && link_send(l, &m);
}

int link_send(link_t *l, const msg_t *m) {
    uint32_t size = 12 + 4 * MSG_STRINGS + 4 + m->len;
    for (int i = 0; i < MSG_STRINGS; i++)
        size += m->s[i] ? (uint32_t)strlen(m->s[i]) : 0;
    unsigned char *b = malloc(4 + size), *p = b + 16;
    if (!b)
        return 0;
    put32(b, size);
    put16(b + 4, m->type);
    for (int i = 0; i < 3; i++)
        put16(b + 6 + 2 * i, m->w[i]);
    put32(b + 12, m->conv);
    for (int i = 0; i < MSG_STRINGS; i++) {
        uint32_t n = m->s[i] ? (uint32_t)strlen(m->s[i]) : 0;
        put32(p, n);
        memcpy(p + 4, m->s[i] ? m->s[i] : "", n);
        p += 4 + n;
    }
    put32(p, m->len);
    if (m->len)
        memcpy(p + 4, m->data, m->len);

    int ok = 1;
    size_t left = 4 + size;
    const unsigned char *q = b;
    pthread_mutex_lock(&l->wlock);
    while (ok && left > 0) {
        ssize_t w = send(l->fd, q, left, MSG_NOSIGNAL);
        if (w <= 0)
            ok = 0;
        else {
            q += w;
            left -= (size_t)w;
        }
    }
    pthread_mutex_unlock(&l->wlock);
    free(b);
    return ok;
}

void link_close(link_t *l) {
    l->closing = 1;
    shutdown(l->fd, SHUT_RDWR);
    if (pthread_equal(pthread_self(), l->th)) {
        /* Inside the handler: the reader frees the link once the handler returns. */
        l->detached = 1;
        pthread_detach(l->th);
        return;
    }
    pthread_join(l->th, NULL);
    close(l->fd);
    pthread_mutex_destroy(&l->wlock);
    free(l);
}
