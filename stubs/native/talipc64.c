/* Stand-in for the talipc library that MitaTia.Api imports as "talipc64.dll" (008
 * Talipc/Native/Talipc.cs; built as libtalipc64.so). A context (TNInit) talks over one link to the
 * stand-in server at the address MITATIA_STANDIN names, opened by its first initiate or service
 * registration. The server answers conversations for its own services and passes a conversation
 * for a service that a process registered (TNRegisterService) to that process, both ways.
 * Everything the link brings comes back through the context's default callback table
 * (TNSetDefDDEProcs), or the table given with the initiate, on the link's reader thread.
 *
 * A conversation handle is a small number, unique in the process; a handle the library no longer
 * knows makes every call return 0. A conversation is forgotten once both sides have sent their
 * terminate (or its initiate was refused). */
#include "transport.h"

#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t (*tn_initiate)(void *ctx, void **conv, const char *machine, const char *service, const char *topic, void *procs);
typedef int32_t (*tn_initack)(void *conv, const char *service, const char *topic, int32_t result, int32_t final);
typedef int32_t (*tn_ack)(void *conv, const char *item, uint16_t status);
typedef int32_t (*tn_advise)(void *conv, int32_t defer, int32_t ack_req, const char *format, const char *item);
typedef int32_t (*tn_execute)(void *conv, const char *command);
typedef int32_t (*tn_poke)(void *conv, int32_t release, const char *format, uint32_t len, const void *data, const char *item);
typedef int32_t (*tn_request)(void *conv, const char *format, const char *item);
typedef int32_t (*tn_terminate)(void *conv);
typedef int32_t (*tn_unadvise)(void *conv, const char *format, const char *item);
typedef int32_t (*tn_data)(void *conv, int32_t response, int32_t release, int32_t not_last_page, const char *format, uint32_t len,
                           const void *data, const char *item);
typedef int32_t (*tn_request2)(void *conv, const char *format, const char *item, int32_t paged);

/* TNDDEPROCS74: the size, then 13 function pointers in this order (any of them may be NULL). */
typedef struct {
    uint32_t size;
    tn_initiate initiate;
    tn_initack init_ack;
    tn_ack exec_ack, other_ack;
    tn_advise advise;
    tn_execute execute;
    tn_poke poke;
    tn_request request;
    tn_terminate terminate;
    tn_unadvise unadvise;
    tn_data data;
    tn_advise advise_request;
    tn_request2 request2;
} procs_t;

/* TNINITIATEEX2_DATA_72 */
typedef struct {
    uint32_t size;
    const char *machine, *service, *topic;
    const procs_t *procs;
    const char *remote_machine, *remote_user, *domain, *remote_app;
    int32_t cookie_format;
    const char *cookie_def;
    int32_t unused;
} initex2_t;

typedef struct ctx {
    link_t *link;
    procs_t procs;   /* the default callback table */
    uint32_t next_id;
    int answers;     /* the server's answers to (de)registrations, signalled by answered */
    pthread_cond_t answered;
} ctx_t;

typedef struct conv {
    struct conv *next;
    uintptr_t handle;
    ctx_t *ctx;
    uint32_t id;     /* the conversation's id on the link */
    procs_t procs;
    char *cookie;    /* the initiator's perm blocks, for an incoming conversation */
    int ended_here, ended_there;
} conv_t;

/* Every conversation of every context; s_lock guards them and the contexts' links. */
static conv_t *s_convs;
static uintptr_t s_next_handle;
static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
/* The context whose callback this thread is running, if any. */
static __thread ctx_t *t_in_callback;

static conv_t *find(void *handle) {
    for (conv_t *c = s_convs; c; c = c->next)
        if (c->handle == (uintptr_t)handle)
            return c;
    return NULL;
}

static conv_t *find_id(ctx_t *x, uint32_t id) {
    for (conv_t *c = s_convs; c; c = c->next)
        if (c->ctx == x && c->id == id)
            return c;
    return NULL;
}

static conv_t *add_conv(ctx_t *x, uint32_t id, const procs_t *procs, const char *cookie) {
    conv_t *c = calloc(1, sizeof *c);
    if (!c)
        return NULL;
    c->handle = ++s_next_handle;
    c->ctx = x;
    c->id = id;
    c->procs = procs ? *procs : x->procs;
    c->cookie = strdup(cookie ? cookie : "");
    c->next = s_convs;
    s_convs = c;
    return c;
}

static void drop(conv_t *c) {
    for (conv_t **p = &s_convs; *p; p = &(*p)->next)
        if (*p == c) {
            *p = c->next;
            free(c->cookie);
            free(c);
            return;
        }
}

/* Whether the application may still hear of the conversation. */
static int alive(void *handle) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(handle);
    int r = c && !c->ended_here;
    pthread_mutex_unlock(&s_lock);
    return r;
}

static void forget(void *handle) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(handle);
    if (c)
        drop(c);
    pthread_mutex_unlock(&s_lock);
}

/* Sends a frame of the conversation; 1 if sent. A conversation ended here sends nothing more. */
static int32_t conv_send(void *handle, uint16_t type, const char *s0, const char *s1, uint16_t w0, uint16_t w1, const void *data,
                         uint32_t len) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(handle);
    link_t *l = c && !c->ended_here ? c->ctx->link : NULL;
    uint32_t id = c ? c->id : 0;
    pthread_mutex_unlock(&s_lock);
    return link_send_parts(l, type, id, s0, s1, w0, w1, data, len);
}

static void deliver(const procs_t *p, void *h, const msg_t *m) {
    switch (m->type) {
    case MSG_EXECACK:
        if (p->exec_ack)
            p->exec_ack(h, m->s[0], m->w[0]);
        break;
    case MSG_OTHERACK:
        if (p->other_ack)
            p->other_ack(h, m->s[0], m->w[0]);
        break;
    case MSG_ADVISE:
        if (p->advise)
            p->advise(h, m->w[0], m->w[1], m->s[1], m->s[0]);
        break;
    case MSG_ADVISEREQUEST:
        if (p->advise_request)
            p->advise_request(h, m->w[0], m->w[1], m->s[1], m->s[0]);
        break;
    case MSG_EXECUTE:
        if (p->execute)
            p->execute(h, m->s[0]);
        break;
    case MSG_POKE:
        if (p->poke)
            p->poke(h, 0, m->s[1], m->len, m->data, m->s[0]);
        break;
    case MSG_REQUEST:
        if (p->request2)
            p->request2(h, m->s[1], m->s[0], m->w[0]);
        else if (p->request)
            p->request(h, m->s[1], m->s[0]);
        break;
    case MSG_TERMINATE:
        if (p->terminate)
            p->terminate(h);
        break;
    case MSG_UNADVISE:
        if (p->unadvise)
            p->unadvise(h, m->s[1], m->s[0]);
        break;
    case MSG_DATA:
        if (p->data)
            p->data(h, m->w[0], 0, m->w[1], m->s[1], m->len, m->data, m->s[0]);
        break;
    }
}

/* An initiate for a service this process registered: the default table's Initiate callback
 * accepts (1) or refuses it, and the answer goes back as the init ack. */
static void incoming(ctx_t *x, const msg_t *m) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = add_conv(x, m->conv, NULL, m->s[3]);
    void *h = c ? (void *)c->handle : NULL;
    link_t *l = x->link;
    pthread_mutex_unlock(&s_lock);
    void *conv = h;
    int ok = h && x->procs.initiate && x->procs.initiate(x, &conv, m->s[0], m->s[1], m->s[2], NULL) == 1;
    if (!ok)
        forget(h);
    link_send_parts(l, MSG_INITACK, m->conv, m->s[1], m->s[2], ok, 0, NULL, 0);
}

/* The link is lost: every conversation still open is ended by the other side. */
static void lost(ctx_t *x) {
    for (;;) {
        pthread_mutex_lock(&s_lock);
        conv_t *c = s_convs;
        while (c && (c->ctx != x || c->ended_there))
            c = c->next;
        procs_t p = c ? c->procs : x->procs;
        void *h = c ? (void *)c->handle : NULL;
        if (c) {
            c->ended_there = 1;
            if (c->ended_here)
                drop(c);
        }
        pthread_mutex_unlock(&s_lock);
        if (!h)
            return;
        if (p.terminate)
            p.terminate(h);
    }
}

static void on_msg(void *user, const msg_t *m) {
    ctx_t *x = user;
    t_in_callback = x;
    if (!m)
        lost(x);
    else if (m->type == MSG_INITIATE)
        incoming(x, m);
    else if (m->type == MSG_REGISTER || m->type == MSG_DEREGISTER) {
        pthread_mutex_lock(&s_lock);
        x->answers++;
        pthread_cond_broadcast(&x->answered);
        pthread_mutex_unlock(&s_lock);
    } else {
        pthread_mutex_lock(&s_lock);
        conv_t *c = find_id(x, m->conv);
        procs_t p = c ? c->procs : x->procs;
        void *h = c ? (void *)c->handle : NULL;
        if (c && m->type == MSG_TERMINATE) {
            if (c->ended_there)
                h = NULL;
            c->ended_there = 1;
            if (c->ended_here)
                drop(c);
        }
        pthread_mutex_unlock(&s_lock);
        if (h && m->type == MSG_INITACK) {
            /* The application learns the handle only when TNInitiate* returns, which may be after
             * the ack arrives; until it knows the handle its callback returns 0. The ack is tried
             * again until it is taken, the conversation is ended here, or 5 s have passed. */
            for (int i = 0; i < 500; i++) {
                if (p.init_ack && p.init_ack(h, m->s[0], m->s[1], m->w[0] != 0, 1))
                    break;
                if (!alive(h))
                    break;
                usleep(10000);
            }
            if (!m->w[0])
                forget(h);
        } else if (h)
            deliver(&p, h, m);
    }
    t_in_callback = NULL;
}

/* The context's link, opened on first use; NULL if the server cannot be reached. Called with
 * s_lock held. */
static link_t *ctx_link(ctx_t *x) {
    if (!x->link)
        x->link = link_open(on_msg, x);
    return x->link;
}

static int32_t initiate(ctx_t *x, void **conv, const char *machine, const char *service, const char *topic, const char *user,
                        const char *domain, const char *cookie, const procs_t *procs) {
    if (!x || !conv)
        return 0;
    pthread_mutex_lock(&s_lock);
    link_t *l = ctx_link(x);
    conv_t *c = l ? add_conv(x, ++x->next_id & 0x7fffffff, procs, cookie) : NULL;
    void *h = c ? (void *)c->handle : NULL;
    uint32_t id = c ? c->id : 0;
    pthread_mutex_unlock(&s_lock);
    if (!h)
        return 0;
    /* w1 = 1: a talipc conversation, whose terminate the other side answers with one. */
    msg_t m = {0};
    m.type = MSG_INITIATE;
    m.conv = id;
    m.w[1] = 1;
    m.s[0] = machine;
    m.s[1] = service;
    m.s[2] = topic;
    m.s[3] = cookie;
    m.s[4] = user;
    m.s[5] = domain;
    if (!link_send(l, &m)) {
        forget(h);
        return 0;
    }
    *conv = h;
    return 1;
}

EXPORT int32_t TNInit(void **context, int32_t direct_callback) {
    ctx_t *x = calloc(1, sizeof *x);
    if (!context || !x) {
        free(x);
        return 0;
    }
    pthread_cond_init(&x->answered, NULL);
    *context = x;
    return 1;
}

EXPORT int32_t TNSetDefDDEProcs(void *context, const procs_t *procs) {
    ctx_t *x = context;
    if (!x || !procs)
        return 0;
    pthread_mutex_lock(&s_lock);
    memset(&x->procs, 0, sizeof x->procs);
    memcpy(&x->procs, procs, procs->size < sizeof *procs ? procs->size : sizeof *procs);
    pthread_mutex_unlock(&s_lock);
    return 1;
}

EXPORT int32_t TNClose(void *context) {
    ctx_t *x = context;
    if (!x)
        return 0;
    pthread_mutex_lock(&s_lock);
    for (conv_t *c = s_convs, *next; c; c = next) {
        next = c->next;
        if (c->ctx == x)
            drop(c);
    }
    link_t *l = x->link;
    x->link = NULL;
    pthread_mutex_unlock(&s_lock);
    if (l)
        link_close(l);
    /* Closed from inside one of its callbacks, the context stays allocated for the callback's
     * return. */
    if (t_in_callback != x) {
        pthread_cond_destroy(&x->answered);
        free(x);
    }
    return 1;
}

EXPORT int32_t TNInitiate(void *context, void **conv, const char *machine, const char *service, const char *topic, const procs_t *procs) {
    return initiate(context, conv, machine, service, topic, NULL, NULL, NULL, procs);
}

EXPORT int32_t TNInitiateEx(void *context, void **conv, const char *machine, const char *service, const char *topic,
                            const char *remote_machine, const char *user, const char *domain, const char *remote_app,
                            const unsigned char *cookie, uint32_t cookie_len, const procs_t *procs) {
    char *text = calloc(1, cookie_len + 1);
    if (!text)
        return 0;
    if (cookie)
        memcpy(text, cookie, cookie_len);
    int32_t r = initiate(context, conv, machine, service, topic, user, domain, text, procs);
    free(text);
    return r;
}

EXPORT int32_t TNInitiateEx2(void *context, void **conv, const initex2_t *d) {
    if (!d)
        return 0;
    return initiate(context, conv, d->machine, d->service, d->topic, d->remote_user, d->domain, d->cookie_def, d->procs);
}

EXPORT int32_t TNInitAck(void *conv, const char *service, const char *topic, int32_t result, int32_t final) {
    return conv_send(conv, MSG_INITACK, service, topic, result != 0, 0, NULL, 0);
}

EXPORT int32_t TNExecAck(void *conv, const char *exec, uint16_t status) {
    return conv_send(conv, MSG_EXECACK, exec, NULL, status, 0, NULL, 0);
}

EXPORT int32_t TNOtherAck(void *conv, const char *item, uint16_t status) {
    return conv_send(conv, MSG_OTHERACK, item, NULL, status, 0, NULL, 0);
}

EXPORT int32_t TNAdvise(void *conv, int32_t defer, int32_t ack_req, const char *format, const char *item) {
    return conv_send(conv, MSG_ADVISE, item, format, defer != 0, ack_req != 0, NULL, 0);
}

EXPORT int32_t TNAdviseRequest(void *conv, int32_t defer, int32_t ack_req, const char *format, const char *item) {
    return conv_send(conv, MSG_ADVISEREQUEST, item, format, defer != 0, ack_req != 0, NULL, 0);
}

EXPORT int32_t TNUnadvise(void *conv, const char *format, const char *item) {
    return conv_send(conv, MSG_UNADVISE, item, format, 0, 0, NULL, 0);
}

EXPORT int32_t TNExecute(void *conv, const char *exec) {
    return conv_send(conv, MSG_EXECUTE, exec, NULL, 0, 0, NULL, 0);
}

EXPORT int32_t TNPoke(void *conv, int32_t release, const char *format, uint32_t len, const unsigned char *data, const char *item) {
    return conv_send(conv, MSG_POKE, item, format, 0, 0, data, len);
}

EXPORT int32_t TNRequest(void *conv, const char *format, const char *item) {
    return conv_send(conv, MSG_REQUEST, item, format, 0, 0, NULL, 0);
}

EXPORT int32_t TNRequest2(void *conv, const char *format, const char *item, int32_t paged) {
    return conv_send(conv, MSG_REQUEST, item, format, paged != 0, 0, NULL, 0);
}

EXPORT int32_t TNData(void *conv, int32_t response, int32_t release, int32_t not_last_page, const char *format, uint32_t len,
                      const unsigned char *data, const char *item) {
    return conv_send(conv, MSG_DATA, item, format, response != 0, not_last_page != 0, data, len);
}

/* Nothing is held back for a conversation here, so there is nothing to discard. */
EXPORT int32_t TNDiscard(void *conv, const char *format, const char *item, const unsigned char *data, uint32_t len, int64_t filled,
                         int64_t available, int32_t uncompressed) {
    return alive(conv);
}

EXPORT int32_t TNTerminateEx(void *conv, uint16_t cause) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(conv);
    link_t *l = c && !c->ended_here ? c->ctx->link : NULL;
    uint32_t id = c ? c->id : 0;
    if (l) {
        c->ended_here = 1;
        if (c->ended_there)
            drop(c);
    }
    pthread_mutex_unlock(&s_lock);
    return link_send_parts(l, MSG_TERMINATE, id, NULL, NULL, cause, 0, NULL, 0);
}

EXPORT int32_t TNTerminate(void *conv) { return TNTerminateEx(conv, 0); }

EXPORT int32_t TNGetCookieLen(void *conv, uint32_t *len) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(conv);
    if (c && len)
        *len = (uint32_t)strlen(c->cookie);
    pthread_mutex_unlock(&s_lock);
    return c && len;
}

EXPORT int32_t TNCopyCookie(void *conv, unsigned char *buf, uint32_t len) {
    pthread_mutex_lock(&s_lock);
    conv_t *c = find(conv);
    if (c && buf) {
        size_t n = strlen(c->cookie);
        memcpy(buf, c->cookie, n < len ? n : len);
    }
    pthread_mutex_unlock(&s_lock);
    return c && buf;
}

/* Sends the (de)registration and waits up to 5 s for the server's answer, which comes once the
 * server routes accordingly; from inside a callback, where the answer cannot come meanwhile, it
 * does not wait. */
static int32_t registration(void *context, uint16_t type, const char *service, const char *topic) {
    ctx_t *x = context;
    if (!x)
        return 0;
    pthread_mutex_lock(&s_lock);
    link_t *l = type == MSG_REGISTER ? ctx_link(x) : x->link;
    int seen = x->answers;
    pthread_mutex_unlock(&s_lock);
    if (!link_send_parts(l, type, 0, service, topic, 0, 0, NULL, 0))
        return 0;
    if (t_in_callback == x)
        return 1;
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += 5;
    pthread_mutex_lock(&s_lock);
    while (x->answers == seen && pthread_cond_timedwait(&x->answered, &s_lock, &until) == 0)
        ;
    int32_t r = x->answers != seen;
    pthread_mutex_unlock(&s_lock);
    return r;
}

EXPORT int32_t TNRegisterService(void *context, const char *service, const char *topic, uint16_t desirability) {
    return registration(context, MSG_REGISTER, service, topic);
}

EXPORT int32_t TNDeregisterService(void *context, const char *service, const char *topic) {
    return registration(context, MSG_DEREGISTER, service, topic);
}
