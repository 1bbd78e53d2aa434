/* Stand-in for msi.dll, the Windows Installer host (not on this machine), with only the exports a
 * custom action's Session calls through DTF: reading and writing installer properties, logging
 * (messages are dropped) and the run mode (never set). There is no installer database behind it:
 * properties live in this process, shared by every session handle, and start out empty. Strings
 * are UTF-16, as DTF passes them. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_PROPS 256
#define ERROR_SUCCESS 0
#define ERROR_MORE_DATA 234

typedef uint16_t wchar;

static wchar *names[MAX_PROPS];
static wchar *values[MAX_PROPS];
static int count;

static size_t wlen(const wchar *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }
static wchar *wdup(const wchar *s) { size_t n = wlen(s); wchar *d = malloc((n + 1) * sizeof(wchar)); memcpy(d, s ? s : (const wchar *)"\0", n * sizeof(wchar)); d[n] = 0; return d; }
static int wequal(const wchar *a, const wchar *b) { size_t n = wlen(a); return n == wlen(b) && memcmp(a, b, n * sizeof(wchar)) == 0; }

static int find(const wchar *name)
{
    for (int i = 0; i < count; i++) if (wequal(names[i], name)) return i;
    return -1;
}

unsigned MsiGetProperty(int session, const wchar *name, wchar *buf, unsigned *size)
{
    int i = find(name);
    const wchar *value = i < 0 ? 0 : values[i];
    unsigned n = (unsigned)wlen(value);
    if (buf == 0 || *size <= n) { *size = n; return buf == 0 ? ERROR_SUCCESS : ERROR_MORE_DATA; }
    if (n) memcpy(buf, value, n * sizeof(wchar));
    buf[n] = 0;
    *size = n;
    return ERROR_SUCCESS;
}

unsigned MsiSetProperty(int session, const wchar *name, const wchar *value)
{
    int i = find(name);
    if (i < 0) {
        if (count == MAX_PROPS) return 8; /* ERROR_NOT_ENOUGH_MEMORY */
        i = count++;
        names[i] = wdup(name);
    } else {
        free(values[i]);
    }
    values[i] = wdup(value);
    return ERROR_SUCCESS;
}

static int next_record = 1000;
int MsiCreateRecord(unsigned fields) { return next_record++; }
unsigned MsiRecordGetFieldCount(int record) { return 0; }
unsigned MsiRecordSetString(int record, unsigned field, const wchar *value) { return ERROR_SUCCESS; }
int MsiProcessMessage(int session, unsigned type, int record) { return 0; }
unsigned MsiCloseHandle(int handle) { return ERROR_SUCCESS; }
int MsiGetMode(int session, unsigned mode) { return 0; }
