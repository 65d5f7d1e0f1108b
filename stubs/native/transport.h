/* Stand-in transport shared by the native stand-ins (the client-adapter library, libMimedorCA80.so,
 * and the talipc library, libtalipc64.so).
 * It carries conversation messages over loopback TCP to the stand-in server (stubs/Server), whose
 * address "host:port" the environment variable MITATIA_STANDIN names.
 *
 * A frame is little-endian:
 *   u32 size (bytes after this field) | u16 type | u16 w[3] | u32 conv |
 *   6 x (u32 len, bytes) strings s[0..5] | u32 len, bytes data
 * conv names the conversation on this link; the side that sends INITIATE picks it (the server uses
 * ids with the top bit set for conversations it starts). The types follow the talipc callback
 * table, and every message means the same in both directions. */
#ifndef STANDIN_TRANSPORT_H
#define STANDIN_TRANSPORT_H

#include <stdint.h>

enum {
    MSG_INITIATE = 1,      /* s0 machine, s1 service, s2 topic, s3 perm blocks, s4 user, s5 domain, w0 connect type, data token,
                              w1 talipc (1: a terminate is answered by one from the other side) */
    MSG_INITACK = 2,       /* w0 result (nonzero = accepted), s0 service, s1 topic */
    MSG_EXECACK = 3,       /* s0 command, w0 status (bit 0x8000 = ack, low bits = type) */
    MSG_OTHERACK = 4,      /* s0 item, w0 status */
    MSG_ADVISE = 5,        /* s0 item, s1 format, w0 defer updates, w1 ack requested */
    MSG_EXECUTE = 6,       /* s0 command */
    MSG_POKE = 7,          /* s0 item, s1 format, data */
    MSG_REQUEST = 8,       /* s0 item, s1 format, w0 paged */
    MSG_TERMINATE = 9,     /* w0 reason */
    MSG_UNADVISE = 10,     /* s0 item, s1 format */
    MSG_DATA = 11,         /* s0 item, s1 format, w0 response (1) or update (0), w1 not last page, data */
    MSG_ADVISEREQUEST = 12,/* s0 item, s1 format */
    MSG_INFO = 13,         /* s0 info item (e.g. "CONNECTION"), data: a MIMEDOR4 block */
    MSG_REGISTER = 14,     /* s0 service, s1 topic: this link serves them (the server routes their initiates here and
                              answers with the same frame once it does) */
    MSG_DEREGISTER = 15    /* s0 service, s1 topic (answered the same way) */
};

#define MSG_STRINGS 6

typedef struct {
    uint16_t type;
    uint16_t w[3];
    uint32_t conv;
    const char *s[MSG_STRINGS];  /* NULL is sent as "" */
    uint32_t len;
    const unsigned char *data;
} msg_t;

typedef struct link link_t;

/* Called on the link's reader thread for each frame received (m == NULL once the link is closed
 * or lost; it is the last call). */
typedef void (*link_handler)(void *user, const msg_t *m);

/* The address MITATIA_STANDIN names, or NULL. */
const char *link_address(void);

/* Connects to the stand-in server and starts the reader thread; NULL on failure. */
link_t *link_open(link_handler handler, void *user);

/* Sends one frame; 1 on success, 0 on failure. Safe from any thread. */
int link_send(link_t *link, const msg_t *m);

/* Sends a frame of these parts, its other strings empty; 0 also when link is NULL. */
int link_send_parts(link_t *link, uint16_t type, uint32_t conv, const char *s0, const char *s1, uint16_t w0, uint16_t w1,
                    const void *data, uint32_t len);

/* Closes the link: no handler call follows its return, except that, called from the handler
 * itself, the reader thread finishes the current call and then frees the link. */
void link_close(link_t *link);

#endif
