/*
 * Stand-in for the Windows API calls the program makes through [DllImport], for running it
 * under Mono on Linux (mapped by <dllmap> lines in src/App.config):
 *  - kernel32 WritePrivateProfileString / GetPrivateProfileString: real INI file reads and writes
 *    (sections and keys matched without regard to case, default value, buffer size as Windows).
 *  - setupapi SetupDiGetClassDevsA / SetupDiEnumDeviceInfo / SetupDiGetDeviceRegistryProperty /
 *    SetupDiDestroyDeviceInfoList: each file or link named COMn in the working folder (where the
 *    device stand-in puts its pty) is a present port named "USB Serial Port (COMn)".
 *  - user32 SendMessage and uxtheme SetWindowTheme: plain stand-ins that do nothing and succeed.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* ---------------------------------------------------------------- INI files (kernel32) */

typedef struct { char *text; } line_t;
typedef struct { line_t *lines; int count; } ini_t;

static void ini_load(ini_t *ini, const char *path)
{
    ini->lines = NULL; ini->count = 0;
    FILE *f = fopen(path, "r");
    if (!f) return;
    char buf[4096];
    while (fgets(buf, sizeof buf, f)) {
        size_t n = strlen(buf);
        while (n > 0 && (buf[n - 1] == '\n' || buf[n - 1] == '\r')) buf[--n] = 0;
        ini->lines = realloc(ini->lines, sizeof(line_t) * (ini->count + 1));
        ini->lines[ini->count++].text = strdup(buf);
    }
    fclose(f);
}

static int ini_save(ini_t *ini, const char *path)
{
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    for (int i = 0; i < ini->count; i++)
        if (ini->lines[i].text) fprintf(f, "%s\r\n", ini->lines[i].text);
    fclose(f);
    return 1;
}

static void ini_free(ini_t *ini)
{
    for (int i = 0; i < ini->count; i++) free(ini->lines[i].text);
    free(ini->lines);
}

static const char *skip_ws(const char *s) { while (*s && isspace((unsigned char)*s)) s++; return s; }

/* Copies s[0..n) without surrounding white space into out (size outsz). */
static void trim_copy(char *out, size_t outsz, const char *s, size_t n)
{
    while (n > 0 && isspace((unsigned char)*s)) { s++; n--; }
    while (n > 0 && isspace((unsigned char)s[n - 1])) n--;
    if (n >= outsz) n = outsz - 1;
    memcpy(out, s, n); out[n] = 0;
}

/* Section name of a "[name]" line into out; 0 when the line is no section header. */
static int section_of(const char *line, char *out, size_t outsz)
{
    const char *s = skip_ws(line);
    if (*s != '[') return 0;
    const char *e = strchr(s, ']');
    if (!e) return 0;
    trim_copy(out, outsz, s + 1, (size_t)(e - s - 1));
    return 1;
}

/* Key of a "key=value" line into out, and where its value starts; 0 for other lines. */
static int key_of(const char *line, char *out, size_t outsz, const char **value)
{
    const char *s = skip_ws(line);
    if (*s == ';' || *s == '#' || *s == '[' || *s == 0) return 0;
    const char *eq = strchr(s, '=');
    if (!eq) return 0;
    trim_copy(out, outsz, s, (size_t)(eq - s));
    if (value) *value = eq + 1;
    return 1;
}

/* Index of the section's header line, or -1. */
static int find_section(ini_t *ini, const char *section)
{
    char name[1024];
    for (int i = 0; i < ini->count; i++)
        if (ini->lines[i].text && section_of(ini->lines[i].text, name, sizeof name) && strcasecmp(name, section) == 0)
            return i;
    return -1;
}

/* Index of the line after the section's last line. */
static int section_end(ini_t *ini, int header)
{
    char name[1024];
    int i = header + 1;
    while (i < ini->count && !(ini->lines[i].text && section_of(ini->lines[i].text, name, sizeof name))) i++;
    return i;
}

static int find_key(ini_t *ini, int header, const char *key, const char **value)
{
    char name[1024];
    int end = section_end(ini, header);
    for (int i = header + 1; i < end; i++)
        if (ini->lines[i].text && key_of(ini->lines[i].text, name, sizeof name, value) && strcasecmp(name, key) == 0)
            return i;
    return -1;
}

static void insert_line(ini_t *ini, int at, char *text)
{
    ini->lines = realloc(ini->lines, sizeof(line_t) * (ini->count + 1));
    memmove(&ini->lines[at + 1], &ini->lines[at], sizeof(line_t) * (ini->count - at));
    ini->lines[at].text = text;
    ini->count++;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    if (!section || !path) return 0;
    ini_t ini;
    ini_load(&ini, path);
    int header = find_section(&ini, section);
    if (!key) {
        /* A null key deletes the whole section. */
        if (header >= 0) {
            int end = section_end(&ini, header);
            for (int i = header; i < end; i++) { free(ini.lines[i].text); ini.lines[i].text = NULL; }
        }
    } else {
        if (header < 0 && val) {
            size_t n = strlen(section) + 3;
            char *h = malloc(n);
            snprintf(h, n, "[%s]", section);
            insert_line(&ini, ini.count, h);
            header = ini.count - 1;
        }
        if (header >= 0) {
            int at = find_key(&ini, header, key, NULL);
            char *text = NULL;
            if (val) {
                size_t n = strlen(key) + strlen(val) + 2;
                text = malloc(n);
                snprintf(text, n, "%s=%s", key, val);
            }
            if (at >= 0) { free(ini.lines[at].text); ini.lines[at].text = text; }
            else if (text) {
                /* New keys go after the section's last key, before any trailing blank lines. */
                int end = section_end(&ini, header);
                while (end > header + 1 && (!ini.lines[end - 1].text || *skip_ws(ini.lines[end - 1].text) == 0)) end--;
                insert_line(&ini, end, text);
            }
        }
    }
    int ok = ini_save(&ini, path);
    ini_free(&ini);
    return ok;
}

/* Appends s and a terminator to a double-null list; returns the new length, as Windows counts it. */
static int list_add(char *buf, int size, int pos, const char *s)
{
    for (; *s && pos < size - 2; s++) buf[pos++] = *s;
    if (pos < size - 1) buf[pos++] = 0;
    buf[pos] = 0;
    return pos;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *path)
{
    if (!buf || size <= 0) return 0;
    buf[0] = 0;
    ini_t ini;
    ini_load(&ini, path ? path : "");
    int result = 0;
    char name[1024];
    if (!section) {
        /* All section names, each null-terminated, with a final null. */
        for (int i = 0; i < ini.count; i++)
            if (ini.lines[i].text && section_of(ini.lines[i].text, name, sizeof name))
                result = list_add(buf, size, result, name);
    } else if (!key) {
        /* All key names of the section. */
        int header = find_section(&ini, section);
        if (header >= 0) {
            int end = section_end(&ini, header);
            for (int i = header + 1; i < end; i++)
                if (ini.lines[i].text && key_of(ini.lines[i].text, name, sizeof name, NULL))
                    result = list_add(buf, size, result, name);
        }
    } else {
        const char *value = NULL;
        int header = find_section(&ini, section);
        char out[4096];
        if (header >= 0 && find_key(&ini, header, key, &value) >= 0) {
            trim_copy(out, sizeof out, value, strlen(value));
            size_t n = strlen(out);
            /* A value in matching quotes is given without them. */
            if (n >= 2 && (out[0] == '"' || out[0] == '\'') && out[n - 1] == out[0]) {
                memmove(out, out + 1, n - 2); out[n - 2] = 0;
            }
        } else {
            /* The default loses its trailing white space, as on Windows. */
            const char *d = def ? def : "";
            size_t n = strlen(d);
            while (n > 0 && isspace((unsigned char)d[n - 1])) n--;
            if (n >= sizeof out) n = sizeof out - 1;
            memcpy(out, d, n); out[n] = 0;
        }
        result = (int)strlen(out);
        if (result > size - 1) result = size - 1;
        memcpy(buf, out, (size_t)result);
        buf[result] = 0;
    }
    ini_free(&ini);
    return result;
}

/* ---------------------------------------------------------------- serial ports (setupapi) */

typedef struct { int count; int ports[256]; } devinfo_t;

typedef struct {
    uint32_t cbSize;
    uint8_t classGuid[16];
    uint32_t devInst;
    void *reserved;
} sp_devinfo_data_t;

static int cmp_int(const void *a, const void *b) { return *(const int *)a - *(const int *)b; }

void *SetupDiGetClassDevsA(void *classGuid, uint32_t enumerator, void *hwndParent, uint32_t flags)
{
    devinfo_t *set = calloc(1, sizeof(devinfo_t));
    DIR *dir = opendir(".");
    if (dir) {
        struct dirent *e;
        while ((e = readdir(dir)) != NULL && set->count < 256) {
            const char *n = e->d_name;
            if (strncmp(n, "COM", 3) != 0 || !n[3]) continue;
            const char *p = n + 3;
            while (isdigit((unsigned char)*p)) p++;
            if (*p) continue;
            set->ports[set->count++] = atoi(n + 3);
        }
        closedir(dir);
    }
    qsort(set->ports, (size_t)set->count, sizeof(int), cmp_int);
    return set;
}

int SetupDiEnumDeviceInfo(void *deviceInfoSet, uint32_t memberIndex, sp_devinfo_data_t *data)
{
    devinfo_t *set = deviceInfoSet;
    if (!set || memberIndex >= (uint32_t)set->count) return 0;
    data->devInst = memberIndex;
    return 1;
}

int SetupDiGetDeviceRegistryProperty(void *deviceInfoSet, sp_devinfo_data_t *data, uint32_t property,
    uint32_t *regDataType, uint8_t *buffer, uint32_t bufferSize, uint32_t *requiredSize)
{
    devinfo_t *set = deviceInfoSet;
    if (!set || data->devInst >= (uint32_t)set->count || property != 0x0C) return 0;
    char name[64];
    snprintf(name, sizeof name, "USB Serial Port (COM%d)", set->ports[data->devInst]);
    uint32_t need = (uint32_t)(strlen(name) + 1) * 2;
    if (regDataType) *regDataType = 1; /* REG_SZ */
    if (requiredSize) *requiredSize = need;
    if (!buffer || bufferSize < need) return 0;
    /* The friendly name in UTF-16LE, as the wide-character call gives it. */
    for (size_t i = 0; i <= strlen(name); i++) { buffer[2 * i] = (uint8_t)name[i]; buffer[2 * i + 1] = 0; }
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    free(deviceInfoSet);
    return 1;
}

/* ---------------------------------------------------------------- user32 / uxtheme */

void *SendMessage(void *hWnd, int msg, void *wParam, void *lParam) { return NULL; }

int SetWindowTheme(void *hWnd, const char *appName, const char *idList) { return 0; }
