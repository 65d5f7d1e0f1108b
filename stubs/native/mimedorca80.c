/* Stand-in for the client-adapter native library that MitaTia.Api imports as "MimedorCA80"
 * (008 ClientAdapter/Native/MimedorCA80.cs; built as libMimedorCA80.so). Each adaptor is one
 * conversation, over its own link, with the stand-in server at the address MITATIA_STANDIN names;
 * the server's messages come back through the adaptor's callbacks on the link's reader thread. */
#include "transport.h"

#include <pthread.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

typedef void (*cb_initack)(uint16_t status);
typedef void (*cb_ack)(const char *item, uint16_t status);
typedef void (*cb_update)(const char *item, const char *format, const unsigned char *data, uint32_t len);
typedef void (*cb_response)(const char *item, const char *format, const unsigned char *data, uint32_t len, uint16_t last_page);
typedef void (*cb_terminate)(uint32_t reason);
typedef void (*cb_info)(const char *item, const unsigned char *data, uint32_t len);

typedef struct {
    char *user, *domain, *machine, *service, *topic, *token;
    uint32_t connect_type;
    cb_initack on_init_ack;
    cb_ack on_exec_ack, on_other_ack;
    cb_update on_update;
    cb_response on_response;
    cb_terminate on_terminate;
    cb_info on_info;
    link_t *link;
    volatile int ended; /* terminated by either side; a lost link then reports nothing more */
} adaptor_t;

/* The perm blocks CASetYpermBlobSection set per service; sent with each INITIATE. */
static struct { char *service, *blocks; } s_perm[32];
static pthread_mutex_t s_perm_lock = PTHREAD_MUTEX_INITIALIZER;

static char *dup(const char *s) { return s ? strdup(s) : NULL; }

/* Turns a frame into the adaptor's callback. Nothing touches the adaptor after a callback, which
 * may free it (ApiFreeAdaptor). */
static void on_msg(void *user, const msg_t *m) {
    adaptor_t *a = user;
    if (!m) {
        if (!a->ended) {
            a->ended = 1;
            a->on_terminate(0);
        }
        return;
    }
    switch (m->type) {
    case MSG_INITACK:
        a->on_init_ack(m->w[0] != 0);
        break;
    case MSG_EXECACK:
        a->on_exec_ack(m->s[0], (m->w[0] & 0x8000) != 0);
        break;
    case MSG_OTHERACK:
        a->on_other_ack(m->s[0], (m->w[0] & 0x8000) != 0);
        break;
    case MSG_DATA:
        if (m->w[0])
            a->on_response(m->s[0], m->s[1], m->data, m->len, m->w[1] ? 0 : 1);
        else
            a->on_update(m->s[0], m->s[1], m->data, m->len);
        break;
    case MSG_INFO:
        a->on_info(m->s[0], m->data, m->len);
        break;
    case MSG_TERMINATE:
        a->ended = 1;
        a->on_terminate(m->w[0]);
        break;
    }
}

static int send_msg(adaptor_t *a, uint16_t type, const char *s0, const char *s1, uint16_t w0, const void *data, uint32_t len) {
    return a && link_send_parts(a->link, type, 1, s0, s1, w0, 0, data, len);
}

EXPORT void *ApiCreateAdaptor(const char *user, const char *domain, const char *machine, const char *service, const char *topic,
                              uint32_t connect_type, cb_initack on_init_ack, cb_ack on_exec_ack, cb_ack on_other_ack,
                              cb_update on_update, cb_response on_response, cb_terminate on_terminate, cb_info on_info) {
    adaptor_t *a = calloc(1, sizeof *a);
    if (!a)
        return NULL;
    a->user = dup(user);
    a->domain = dup(domain);
    a->machine = dup(machine);
    a->service = dup(service);
    a->topic = dup(topic);
    a->connect_type = connect_type;
    a->on_init_ack = on_init_ack;
    a->on_exec_ack = on_exec_ack;
    a->on_other_ack = on_other_ack;
    a->on_update = on_update;
    a->on_response = on_response;
    a->on_terminate = on_terminate;
    a->on_info = on_info;
    return a;
}

EXPORT int ApiFreeAdaptor(void *ca) {
    adaptor_t *a = ca;
    if (!a)
        return 0;
    a->ended = 1;
    if (a->link)
        link_close(a->link);
    free(a->user);
    free(a->domain);
    free(a->machine);
    free(a->service);
    free(a->topic);
    free(a->token);
    free(a);
    return 1;
}

EXPORT int ApiStartup(void) { return 1; }

EXPORT int ApiShutdown(void) { return 1; }

EXPORT int CASetTerminateFlag(int flag) { return 1; }

EXPORT int CASetYpermBlobSection(const char *service, const char *blocks) {
    int ok = 0;
    pthread_mutex_lock(&s_perm_lock);
    for (int i = 0; i < 32 && !ok; i++) {
        if (!s_perm[i].service)
            s_perm[i].service = dup(service);
        if (s_perm[i].service && service && strcmp(s_perm[i].service, service) == 0) {
            free(s_perm[i].blocks);
            s_perm[i].blocks = dup(blocks);
            ok = 1;
        }
    }
    pthread_mutex_unlock(&s_perm_lock);
    return ok;
}

EXPORT int ApiSetToken(void *ca, const char *token) {
    adaptor_t *a = ca;
    if (!a)
        return 0;
    free(a->token);
    a->token = dup(token);
    return 1;
}

/* Opens the link and sends INITIATE; the init ack comes later on the reader thread. */
EXPORT int ApiConnect(void *ca) {
    adaptor_t *a = ca;
    if (!a || a->link)
        return 0;
    a->link = link_open(on_msg, a);
    if (!a->link)
        return 0;
    msg_t m = {0};
    m.type = MSG_INITIATE;
    m.conv = 1;
    m.w[0] = (uint16_t)a->connect_type;
    m.s[0] = a->machine;
    m.s[1] = a->service;
    m.s[2] = a->topic;
    m.s[4] = a->user;
    m.s[5] = a->domain;
    m.data = (const unsigned char *)a->token;
    m.len = a->token ? (uint32_t)strlen(a->token) : 0;
    pthread_mutex_lock(&s_perm_lock);
    for (int i = 0; i < 32; i++)
        if (s_perm[i].service && a->service && strcmp(s_perm[i].service, a->service) == 0)
            m.s[3] = s_perm[i].blocks;
    int ok = link_send(a->link, &m);
    pthread_mutex_unlock(&s_perm_lock);
    return ok;
}

EXPORT int ApiRequest(void *ca, const char *item, const char *format, uint16_t paged) {
    return send_msg(ca, MSG_REQUEST, item, format, paged, NULL, 0);
}

EXPORT int ApiAdvise(void *ca, const char *item, const char *format) {
    return send_msg(ca, MSG_ADVISE, item, format, 0, NULL, 0);
}

EXPORT int ApiAdviseRequest(void *ca, const char *item, const char *format) {
    return send_msg(ca, MSG_ADVISEREQUEST, item, format, 0, NULL, 0);
}

EXPORT int ApiUnadvise(void *ca, const char *item, const char *format) {
    return send_msg(ca, MSG_UNADVISE, item, format, 0, NULL, 0);
}

EXPORT int ApiPoke(void *ca, const char *item, const char *format, const unsigned char *data, uint32_t len) {
    return send_msg(ca, MSG_POKE, item, format, 0, data, len);
}

EXPORT int ApiExecute(void *ca, const char *command) {
    return send_msg(ca, MSG_EXECUTE, command, NULL, 0, NULL, 0);
}

EXPORT int ApiTerminate(void *ca, uint32_t reason) {
    adaptor_t *a = ca;
    if (a)
        a->ended = 1;
    return send_msg(a, MSG_TERMINATE, NULL, NULL, (uint16_t)reason, NULL, 0);
}

/* The server's address, as the machine the adaptor talks to. */
EXPORT int ApiGetServerMachine(void *ca, char *buf, uint32_t capacity) {
    const char *addr = link_address();
    if (!ca || !addr || strlen(addr) >= capacity)
        return 0;
    strcpy(buf, addr);
    return 1;
}
