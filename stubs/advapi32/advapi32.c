/* Stand-in for the Windows Service Control Manager (advapi32.dll) under Mono: the entry points
 * that Common/ServiceUtils.cs reaches through Common/AdvAPI.cs. A failing call leaves its Windows
 * error code in errno, which Mono keeps for Marshal.GetLastWin32Error.
 * Services (name, state, binary path, description) live in a text file, $SCM_STUB_FILE or else
 * /tmp/scm-stub-services.txt, so that separate runs see the same services. It starts no process:
 * starting a service only marks it running. */
#define _GNU_SOURCE
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_SERVICE_CONTROL 1052
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_SERVICE_EXISTS 1073
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_CONTROL_STOP 1
#define SERVICE_CONFIG_DESCRIPTION 1
#define MAX_SERVICES 256
#define FIELD 1024

typedef struct { char name[256]; int state; char path[FIELD]; char desc[FIELD]; } service;
/* A manager handle has an empty name; a service handle holds the service's name. */
typedef struct { char name[256]; } handle;

#define last_error errno
static service services[MAX_SERVICES];
static int count;

static const char *state_file(void) {
    const char *file = getenv("SCM_STUB_FILE");
    return file && *file ? file : "/tmp/scm-stub-services.txt";
}

static void copy(char *dest, const char *src, size_t size) {
    snprintf(dest, size, "%s", src ? src : "");
}

/* One service a line: name, state, path and description, separated by tabs. */
static void load(void) {
    char line[2 * FIELD + 300];
    FILE *f = fopen(state_file(), "r");
    count = 0;
    if (!f) return;
    while (count < MAX_SERVICES && fgets(line, sizeof line, f)) {
        char *rest = line;
        service *s = &services[count];
        line[strcspn(line, "\n")] = 0;
        copy(s->name, strsep(&rest, "\t"), sizeof s->name);
        s->state = atoi(rest ? strsep(&rest, "\t") : "1");
        copy(s->path, rest ? strsep(&rest, "\t") : "", sizeof s->path);
        copy(s->desc, rest, sizeof s->desc);
        if (*s->name) count++;
    }
    fclose(f);
}

static void save(void) {
    FILE *f = fopen(state_file(), "w");
    if (!f) return;
    for (int i = 0; i < count; i++)
        fprintf(f, "%s\t%d\t%s\t%s\n", services[i].name, services[i].state, services[i].path, services[i].desc);
    fclose(f);
}

static service *find(const char *name) {
    for (int i = 0; name && i < count; i++)
        if (strcmp(services[i].name, name) == 0) return &services[i];
    return NULL;
}

static handle *new_handle(const char *name) {
    handle *h = calloc(1, sizeof *h);
    copy(h->name, name, sizeof h->name);
    return h;
}

/* The service a handle names, read afresh from the file. */
static service *service_of(void *h) {
    service *s;
    if (!h || !*((handle *)h)->name) { last_error = ERROR_INVALID_HANDLE; return NULL; }
    load();
    s = find(((handle *)h)->name);
    if (!s) last_error = ERROR_SERVICE_DOES_NOT_EXIST;
    return s;
}

void *OpenSCManager(const char *machine, const char *database, int access) {
    return new_handle("");
}

void *OpenService(void *manager, const char *name, int access) {
    if (!manager) { last_error = ERROR_INVALID_HANDLE; return NULL; }
    load();
    if (!find(name)) { last_error = ERROR_SERVICE_DOES_NOT_EXIST; return NULL; }
    return new_handle(name);
}

void *CreateService(void *manager, const char *name, const char *display, int access, int type, int start,
                    int error_control, const char *path, const char *group, void *tag, const char *dependencies,
                    const char *account, const char *password) {
    if (!manager) { last_error = ERROR_INVALID_HANDLE; return NULL; }
    load();
    if (find(name)) { last_error = ERROR_SERVICE_EXISTS; return NULL; }
    if (!name || !*name || count >= MAX_SERVICES) { last_error = ERROR_INVALID_PARAMETER; return NULL; }
    copy(services[count].name, name, sizeof services[count].name);
    services[count].state = SERVICE_STOPPED;
    copy(services[count].path, path, sizeof services[count].path);
    services[count].desc[0] = 0;
    count++;
    save();
    return new_handle(name);
}

int CloseServiceHandle(void *h) {
    if (!h) { last_error = ERROR_INVALID_HANDLE; return 0; }
    free(h);
    return 1;
}

int StartService(void *h, int argc, const char *argv) {
    service *s = service_of(h);
    if (!s) return 0;
    if (s->state == SERVICE_RUNNING) { last_error = ERROR_SERVICE_ALREADY_RUNNING; return 0; }
    s->state = SERVICE_RUNNING;
    save();
    return 1;
}

/* Only the stop control is known. The status written back is SERVICE_STATUS: seven 32-bit
 * fields, of which the type and the current state are set. */
int ControlService(void *h, uint32_t control, uint32_t *status) {
    service *s = service_of(h);
    if (!s) return 0;
    if (control != SERVICE_CONTROL_STOP) { last_error = ERROR_INVALID_SERVICE_CONTROL; return 0; }
    if (s->state != SERVICE_RUNNING) { last_error = ERROR_SERVICE_NOT_ACTIVE; return 0; }
    s->state = SERVICE_STOPPED;
    save();
    if (status) {
        memset(status, 0, 7 * sizeof *status);
        status[0] = SERVICE_WIN32_OWN_PROCESS;
        status[1] = SERVICE_STOPPED;
    }
    return 1;
}

int DeleteService(void *h) {
    service *s = service_of(h);
    if (!s) return 0;
    *s = services[--count];
    save();
    return 1;
}

/* SERVICE_DESCRIPTION holds a pointer to a UTF-16 string; it is kept as UTF-8. */
int ChangeServiceConfig2(void *h, uint32_t level, void *info) {
    service *s = service_of(h);
    uint16_t *text;
    size_t in_left = 0, out_left = sizeof s->desc - 1;
    char *in, *out;
    iconv_t cd;
    if (!s) return 0;
    if (level != SERVICE_CONFIG_DESCRIPTION || !info) { last_error = ERROR_INVALID_PARAMETER; return 0; }
    text = *(uint16_t **)info;
    memset(s->desc, 0, sizeof s->desc);
    if (text) {
        while (text[in_left]) in_left++;
        in_left *= 2;
        in = (char *)text;
        out = s->desc;
        cd = iconv_open("UTF-8", "UTF-16LE");
        iconv(cd, &in, &in_left, &out, &out_left);
        iconv_close(cd);
        s->desc[strcspn(s->desc, "\t\n")] = 0;
    }
    save();
    return 1;
}
