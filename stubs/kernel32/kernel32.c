/* Stand-in: Mono has no kernel32, so this is a small replacement of the two INI functions that
 * IniRW calls, GetPrivateProfileString and WritePrivateProfileString, with Windows' INI rules:
 * [sections] and keys match without regard to case, blanks around them and around values are
 * dropped, a value in matching quotes loses them, ';' starts a comment line, and a write replaces
 * the key in place, adds it at the end of its section, or adds the section at the end of the file.
 * Strings are UTF-16 as CharSet.Unicode passes them; files are UTF-8; '\' in a path is a separator.
 * Built with gcc into libkernel32.so beside RDService.exe, where RDService.exe.config maps
 * kernel32.dll to it. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

static char *to_utf8(const wchar16 *w)
{
    size_t n = 0, i = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    for (; i < n; i++) {
        unsigned c = w[i];
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | ((c >> 6) & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return s;
}

/* Copies len bytes of UTF-8 into out as UTF-16, at most size - 1 units and a NUL; returns the units. */
static uint32_t from_utf8(const char *s, size_t len, wchar16 *out, uint32_t size)
{
    uint32_t n = 0;
    const unsigned char *p = (const unsigned char *)s, *end = p + len;
    if (size == 0) return 0;
    while (p < end && n + 1 < size) {
        unsigned c = *p++;
        if (c >= 0xE0 && end - p >= 2) { c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && end - p >= 1) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p += 1; }
        out[n++] = (wchar16)c;
    }
    out[n] = 0;
    return n;
}

static char *path_of(const wchar16 *file)
{
    char *path = to_utf8(file);
    for (char *p = path; *p; p++)
        if (*p == '\\') *p = '/';
    return path;
}

static char *read_all(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    *len = 0;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *len = (size_t)ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(*len + 1);
    *len = fread(buf, 1, *len, f);
    buf[*len] = 0;
    fclose(f);
    return buf;
}

static void trim(const char **b, const char **e)
{
    while (*b < *e && (**b == ' ' || **b == '\t')) (*b)++;
    while (*e > *b && ((*e)[-1] == ' ' || (*e)[-1] == '\t' || (*e)[-1] == '\r')) (*e)--;
}

static int same(const char *b, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - b) == n && strncasecmp(b, name, n) == 0;
}

/* Finds the key in the section. On a hit, sets the value's bounds and the key line's bounds and
 * returns 1. Either way *sec_end is where the section's last non-blank line ends (NULL: no section). */
static int find(const char *buf, size_t len, const char *section, const char *key,
                const char **vb, const char **ve, const char **lb, const char **le, const char **sec_end)
{
    const char *p = buf, *end = buf + len;
    int in_section = 0;
    *sec_end = NULL;
    while (p < end) {
        const char *nl = memchr(p, '\n', (size_t)(end - p));
        const char *line_end = nl ? nl : end, *b = p, *e = line_end, *eq;
        trim(&b, &e);
        if (b < e && *b == '[') {
            const char *nb = b + 1, *ne = memchr(b, ']', (size_t)(e - b));
            if (ne) { trim(&nb, &ne); in_section = same(nb, ne, section); }
            else in_section = 0;
            if (in_section) *sec_end = line_end;
        } else if (in_section && b < e) {
            *sec_end = line_end;
            if (*b != ';' && (eq = memchr(b, '=', (size_t)(e - b))) != NULL) {
                const char *kb = b, *ke = eq, *xb = eq + 1, *xe = e;
                trim(&kb, &ke);
                trim(&xb, &xe);
                if (same(kb, ke, key)) {
                    if (xe - xb >= 2 && (*xb == '"' || *xb == '\'') && xe[-1] == *xb) { xb++; xe--; }
                    *vb = xb; *ve = xe; *lb = p; *le = line_end;
                    return 1;
                }
            }
        }
        p = nl ? nl + 1 : end;
    }
    return 0;
}

uint32_t GetPrivateProfileString(const wchar16 *app, const wchar16 *key, const wchar16 *def,
                                 wchar16 *out, uint32_t size, const wchar16 *file)
{
    char *path = path_of(file), *section = to_utf8(app), *name = to_utf8(key);
    static const wchar16 empty[1] = {0};
    char *value = to_utf8(def ? def : empty);
    size_t len;
    char *buf = read_all(path, &len);
    const char *vb = value, *ve = value + strlen(value), *lb, *le, *sec_end;
    uint32_t n;
    if (!buf || !find(buf, len, section, name, &vb, &ve, &lb, &le, &sec_end))
        trim(&vb, &ve);
    n = from_utf8(vb, (size_t)(ve - vb), out, size);
    free(buf); free(path); free(section); free(name); free(value);
    return n;
}

unsigned long WritePrivateProfileString(const wchar16 *app, const wchar16 *key, const wchar16 *val,
                                        const wchar16 *file)
{
    char *path = path_of(file), *section = to_utf8(app), *name = to_utf8(key), *value = to_utf8(val);
    size_t len;
    char *buf = read_all(path, &len);
    const char *vb, *ve, *lb, *le, *sec_end = NULL;
    FILE *f;
    int ok = 0;
    if (!buf) { buf = calloc(1, 1); len = 0; }
    if ((f = fopen(path, "wb")) != NULL) {
        if (find(buf, len, section, name, &vb, &ve, &lb, &le, &sec_end)) {
            fwrite(buf, 1, (size_t)(lb - buf), f);
            fprintf(f, "%s=%s%s", name, value, le > lb && le[-1] == '\r' ? "\r" : "");
            fwrite(le, 1, (size_t)(buf + len - le), f);
        } else if (sec_end) {
            int last = sec_end == buf + len; /* the section ends the file without a line break */
            const char *at = last ? sec_end : sec_end + 1;
            fwrite(buf, 1, (size_t)(at - buf), f);
            fprintf(f, "%s%s=%s%s", last ? "\r\n" : "", name, value, last ? "" : "\r\n");
            fwrite(at, 1, (size_t)(buf + len - at), f);
        } else {
            fwrite(buf, 1, len, f);
            fprintf(f, "%s[%s]\r\n%s=%s\r\n", len && buf[len - 1] != '\n' ? "\r\n" : "", section, name, value);
        }
        ok = fclose(f) == 0;
    }
    free(buf); free(path); free(section); free(name); free(value);
    return (unsigned long)ok;
}
