/* Stand-in for the functions of Windows' kernel32 that the add-in calls through P/Invoke (not Windows), so that they run
 * under Mono: GetPrivateProfileString and WritePrivateProfileString over a text file (sections and keys match
 * case-insensitively; the file is made on write, its folder is not), CopyFile, and _lopen/CloseHandle, which open a file
 * for reading and writing and close it. Paths may use backslashes. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <fcntl.h>
#include <unistd.h>

typedef struct { char *text; size_t len; } Buf;

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static char **read_lines(const char *path, int *count)
{
    char *p = unix_path(path), line[4096], **lines = NULL;
    FILE *f = fopen(p, "r");
    free(p);
    *count = 0;
    if (!f) return NULL;
    while (fgets(line, sizeof line, f)) {
        size_t n = strlen(line);
        while (n && (line[n - 1] == '\n' || line[n - 1] == '\r')) line[--n] = 0;
        lines = realloc(lines, sizeof(char *) * (*count + 1));
        lines[(*count)++] = strdup(line);
    }
    fclose(f);
    return lines;
}

static void free_lines(char **lines, int count)
{
    for (int i = 0; i < count; i++) free(lines[i]);
    free(lines);
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* the section name of a "[name]" line, or NULL */
static int is_section(const char *line, const char *name)
{
    char copy[4096];
    strncpy(copy, line, sizeof copy - 1);
    copy[sizeof copy - 1] = 0;
    char *t = trim(copy);
    size_t n = strlen(t);
    if (n < 2 || t[0] != '[' || t[n - 1] != ']') return 0;
    if (!name) return 1;
    t[n - 1] = 0;
    return strcasecmp(trim(t + 1), name) == 0;
}

/* the key of a "key=value" line; value points into the copy */
static int key_of(const char *line, char *copy, size_t size, char **key, char **value)
{
    strncpy(copy, line, size - 1);
    copy[size - 1] = 0;
    char *eq = strchr(copy, '=');
    if (!eq || copy[0] == ';') return 0;
    *eq = 0;
    *key = trim(copy);
    *value = trim(eq + 1);
    return 1;
}

static int copy_out(const char *value, char *ret, int size)
{
    if (size <= 0) return 0;
    int n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, n);
    ret[n] = 0;
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *file)
{
    int count, in = 0, used = 0;
    char **lines = read_lines(file, &count), copy[4096], *k, *v;
    if (!section || !key) {
        /* a list of section names (no section) or of the keys of a section, each ended by a NUL, the list by a second NUL */
        for (int i = 0; i < count; i++) {
            const char *item = NULL;
            if (!section && is_section(lines[i], NULL)) { strncpy(copy, lines[i], sizeof copy - 1); copy[sizeof copy - 1] = 0; item = trim(copy) + 1; copy[strlen(copy) - 1] = 0; }
            else if (section && is_section(lines[i], NULL)) in = is_section(lines[i], section);
            else if (section && in && key_of(lines[i], copy, sizeof copy, &k, &v)) item = k;
            if (item && used + (int)strlen(item) + 2 <= size) { strcpy(ret + used, item); used += strlen(item) + 1; }
        }
        if (size > used) ret[used] = 0;
        free_lines(lines, count);
        return used;
    }
    for (int i = 0; i < count; i++) {
        if (is_section(lines[i], NULL)) { in = is_section(lines[i], section); continue; }
        if (in && key_of(lines[i], copy, sizeof copy, &k, &v) && strcasecmp(k, key) == 0) {
            size_t n = strlen(v);
            if (n >= 2 && ((v[0] == '"' && v[n - 1] == '"') || (v[0] == '\'' && v[n - 1] == '\''))) { v[n - 1] = 0; v++; }
            int r = copy_out(v, ret, size);
            free_lines(lines, count);
            return r;
        }
    }
    free_lines(lines, count);
    char d[4096];
    strncpy(d, def ? def : "", sizeof d - 1);
    d[sizeof d - 1] = 0;
    return copy_out(trim(d), ret, size);
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    int count, in = 0, done = 0, found_section = 0;
    char **lines = read_lines(file, &count), copy[4096], *k, *v;
    char *p = unix_path(file);
    FILE *f = fopen(p, "w");
    free(p);
    if (!f) { free_lines(lines, count); return 0; }
    for (int i = 0; i < count; i++) {
        if (is_section(lines[i], NULL)) {
            if (in && !done && key && value) { fprintf(f, "%s=%s\n", key, value); done = 1; }
            in = is_section(lines[i], section);
            if (in) found_section = 1;
            if (in && !key) continue;               /* no key: the section goes */
            fprintf(f, "%s\n", lines[i]);
            continue;
        }
        if (in && !key) continue;
        if (in && key_of(lines[i], copy, sizeof copy, &k, &v) && strcasecmp(k, key) == 0) {
            if (value && !done) fprintf(f, "%s=%s\n", key, value);   /* no value: the key goes */
            done = 1;
            continue;
        }
        fprintf(f, "%s\n", lines[i]);
    }
    if (key && value && !done) {
        if (!found_section) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, value);
    }
    fclose(f);
    free_lines(lines, count);
    return 1;
}

int CopyFile(const char *src, const char *dst, int failIfExists)
{
    char *s = unix_path(src), *d = unix_path(dst), buf[65536];
    int in = open(s, O_RDONLY), out = -1, ok = 0;
    size_t n;
    if (in >= 0) out = open(d, O_WRONLY | O_CREAT | O_TRUNC | (failIfExists ? O_EXCL : 0), 0644);
    if (out >= 0) {
        ssize_t r;
        ok = 1;
        while ((r = read(in, buf, sizeof buf)) > 0)
            for (n = 0; n < (size_t)r; ) { ssize_t w = write(out, buf + n, r - n); if (w <= 0) { ok = 0; break; } n += w; }
        if (r < 0) ok = 0;
        close(out);
    }
    if (in >= 0) close(in);
    free(s);
    free(d);
    return ok;
}

long _lopen(const char *path, int mode)
{
    char *p = unix_path(path);
    int fd = open(p, (mode & 3) == 2 ? O_RDWR : (mode & 3) == 1 ? O_WRONLY : O_RDONLY);
    free(p);
    return fd;
}

int CloseHandle(long handle)
{
    return close((int)handle) == 0;
}
