/*
 * Stand-in for the Windows kernel32 functions the library calls through [DllImport("kernel32")]
 * and [DllImport("kernel32.dll")]; Mono loads this libkernel32.so, built beside the assemblies,
 * for both names.
 *
 * The private profile (INI file) functions do the real work on real files, with the Windows
 * contract the callers rely on: section and key names match case-insensitively, backslashes in a
 * path are separators, lists are NUL-separated and end in a double NUL.
 *
 * The OS calls are a plain stand-in of the host: GetVersionEx fills OSVERSIONINFOEX as a
 * Windows 7 SP1 workstation, GetProductInfo reports the product type that the environment
 * variable KERNEL32_PRODUCT_TYPE sets (0, undefined, when unset), and IsWow64Process,
 * GetCurrentProcess and SetProcessWorkingSetSize succeed.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct
{
    char **items;
    size_t count;
} lines_t;

/* ---- INI file helpers ---- */

static char *unix_path(const char *path)
{
    char *copy = strdup(path), *p;
    for (p = copy; *p; p++)
    {
        if (*p == '\\')
        {
            *p = '/';
        }
    }
    return copy;
}

static void add_line(lines_t *lines, size_t at, const char *text, size_t len)
{
    lines->items = realloc(lines->items, (lines->count + 1) * sizeof(char *));
    memmove(lines->items + at + 1, lines->items + at, (lines->count - at) * sizeof(char *));
    lines->items[at] = strndup(text, len);
    lines->count++;
}

static void remove_lines(lines_t *lines, size_t from, size_t to)
{
    size_t i;
    for (i = from; i < to; i++)
    {
        free(lines->items[i]);
    }
    memmove(lines->items + from, lines->items + to, (lines->count - to) * sizeof(char *));
    lines->count -= to - from;
}

static void free_lines(lines_t *lines)
{
    remove_lines(lines, 0, lines->count);
    free(lines->items);
}

/* Reads the file's lines without their line ends; returns 0 when the file can't be read. */
static int read_lines(const char *path, lines_t *lines)
{
    char *name = unix_path(path), *line = NULL;
    size_t cap = 0;
    ssize_t len;
    FILE *f = fopen(name, "r");
    free(name);
    lines->items = NULL;
    lines->count = 0;
    if (f == NULL)
    {
        return 0;
    }
    while ((len = getline(&line, &cap, f)) >= 0)
    {
        while (len > 0 && (line[len - 1] == '\n' || line[len - 1] == '\r'))
        {
            len--;
        }
        add_line(lines, lines->count, line, (size_t)len);
    }
    free(line);
    fclose(f);
    return 1;
}

static int write_lines(const char *path, const lines_t *lines)
{
    char *name = unix_path(path);
    FILE *f = fopen(name, "w");
    size_t i;
    free(name);
    if (f == NULL)
    {
        return 0;
    }
    for (i = 0; i < lines->count; i++)
    {
        fprintf(f, "%s\r\n", lines->items[i]);
    }
    return fclose(f) == 0;
}

/* Skips leading white space and gives the length without trailing white space. */
static const char *trimmed(const char *text, size_t len, size_t *out_len)
{
    while (len > 0 && isspace((unsigned char)*text))
    {
        text++;
        len--;
    }
    while (len > 0 && isspace((unsigned char)text[len - 1]))
    {
        len--;
    }
    *out_len = len;
    return text;
}

static int same_name(const char *a, size_t a_len, const char *b)
{
    return strlen(b) == a_len && strncasecmp(a, b, a_len) == 0;
}

/* Gives the name of a "[name]" line; returns 0 for any other line. */
static int section_header(const char *line, const char **name, size_t *len)
{
    const char *start = trimmed(line, strlen(line), len);
    const char *close;
    if (*len == 0 || *start != '[' || (close = memchr(start, ']', *len)) == NULL)
    {
        return 0;
    }
    *name = trimmed(start + 1, (size_t)(close - start - 1), len);
    return 1;
}

/* Finds the header line of a section; *end is the line after its last. Returns -1 if missing. */
static long find_section(const lines_t *lines, const char *section, size_t *end)
{
    const char *name;
    size_t len, i;
    long found = -1;
    for (i = 0; i < lines->count; i++)
    {
        if (section_header(lines->items[i], &name, &len))
        {
            if (found >= 0)
            {
                break;
            }
            if (same_name(name, len, section))
            {
                found = (long)i;
            }
        }
    }
    *end = i;
    return found;
}

/* Finds a "key=value" line between from and to; gives its trimmed value. Returns -1 if missing. */
static long find_key(const lines_t *lines, size_t from, size_t to, const char *key,
                     const char **value, size_t *value_len)
{
    size_t i, len;
    for (i = from; i < to; i++)
    {
        const char *line = lines->items[i];
        const char *equals = strchr(line, '=');
        const char *name;
        if (equals == NULL)
        {
            continue;
        }
        name = trimmed(line, (size_t)(equals - line), &len);
        if (same_name(name, len, key))
        {
            *value = trimmed(equals + 1, strlen(equals + 1), value_len);
            return (long)i;
        }
    }
    return -1;
}

/* Finds a section, adding its header at the end of the file when it is missing. */
static long find_or_add_section(lines_t *lines, const char *section, size_t *end)
{
    long header = find_section(lines, section, end);
    if (header < 0)
    {
        size_t len = strlen(section) + 2;
        char *text = malloc(len + 1);
        sprintf(text, "[%s]", section);
        add_line(lines, lines->count, text, len);
        free(text);
        header = (long)lines->count - 1;
        *end = lines->count;
    }
    return header;
}

/* Appends one NUL-terminated entry to a list buffer, leaving room for the closing NUL. */
static int append_entry(char *buffer, unsigned size, unsigned *used, const char *text, size_t len)
{
    if (*used + len + 2 > size)
    {
        return 0;
    }
    memcpy(buffer + *used, text, len);
    *used += (unsigned)len;
    buffer[(*used)++] = '\0';
    return 1;
}

/* Ends a list with its second NUL; the count returned leaves that NUL out. */
static unsigned close_list(char *buffer, unsigned size, unsigned used)
{
    if (size > 0)
    {
        buffer[used] = '\0';
    }
    if (used == 0 && size > 1)
    {
        buffer[1] = '\0';
    }
    return used;
}

/* ---- Private profile functions ---- */

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    lines_t lines;
    const char *value = def != NULL ? def : "";
    size_t len = strlen(value), end;
    long header;
    int copied;
    int found = read_lines(file, &lines);
    if (found && (header = find_section(&lines, section, &end)) >= 0)
    {
        find_key(&lines, (size_t)header + 1, end, key, &value, &len);
    }
    if (size <= 0)
    {
        free_lines(&lines);
        return 0;
    }
    copied = len < (size_t)size ? (int)len : size - 1;
    memcpy(buffer, value, (size_t)copied);
    buffer[copied] = '\0';
    free_lines(&lines);
    return copied;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *file)
{
    lines_t lines;
    const char *old;
    size_t old_len, end;
    long header, at;
    int written;
    char *entry;
    read_lines(file, &lines);
    header = find_or_add_section(&lines, section, &end);
    entry = malloc(strlen(key) + strlen(value) + 2);
    sprintf(entry, "%s=%s", key, value);
    at = find_key(&lines, (size_t)header + 1, end, key, &old, &old_len);
    if (at >= 0)
    {
        free(lines.items[at]);
        lines.items[at] = entry;
    }
    else
    {
        /* New keys go after the section's last non-blank line. */
        while (end > (size_t)header + 1 && lines.items[end - 1][0] == '\0')
        {
            end--;
        }
        add_line(&lines, end, entry, strlen(entry));
        free(entry);
    }
    written = write_lines(file, &lines);
    free_lines(&lines);
    return written;
}

unsigned GetPrivateProfileSectionNames(char *buffer, unsigned size, const char *file)
{
    lines_t lines;
    const char *name;
    size_t len, i;
    unsigned used = 0;
    if (!read_lines(file, &lines))
    {
        return 0;
    }
    for (i = 0; i < lines.count; i++)
    {
        if (section_header(lines.items[i], &name, &len) && !append_entry(buffer, size, &used, name, len))
        {
            break;
        }
    }
    free_lines(&lines);
    return close_list(buffer, size, used);
}

unsigned GetPrivateProfileSection(const char *section, char *buffer, unsigned size, const char *file)
{
    lines_t lines;
    size_t end, len, i;
    long header;
    unsigned used = 0;
    if (read_lines(file, &lines) && (header = find_section(&lines, section, &end)) >= 0)
    {
        for (i = (size_t)header + 1; i < end; i++)
        {
            const char *line = trimmed(lines.items[i], strlen(lines.items[i]), &len);
            if (len > 0 && *line != ';' && !append_entry(buffer, size, &used, line, len))
            {
                break;
            }
        }
    }
    free_lines(&lines);
    return close_list(buffer, size, used);
}

int WritePrivateProfileSection(const char *section, const char *entries, const char *file)
{
    lines_t lines;
    size_t end;
    long header;
    const char *entry;
    int written;
    read_lines(file, &lines);
    header = find_or_add_section(&lines, section, &end);
    remove_lines(&lines, (size_t)header + 1, end);
    end = (size_t)header + 1;
    for (entry = entries; *entry; entry += strlen(entry) + 1)
    {
        add_line(&lines, end++, entry, strlen(entry));
    }
    written = write_lines(file, &lines);
    free_lines(&lines);
    return written;
}

/* ---- OS calls: a plain stand-in of the host ---- */

typedef struct
{
    int dwOSVersionInfoSize;
    int dwMajorVersion;
    int dwMinorVersion;
    int dwBuildNumber;
    int dwPlatformId;
    char szCSDVersion[128];
    short wServicePackMajor;
    short wServicePackMinor;
    short wSuiteMask;
    unsigned char wProductType;
    unsigned char wReserved;
} OSVERSIONINFOEX;

int GetVersionEx(OSVERSIONINFOEX *info)
{
    info->dwMajorVersion = 6;
    info->dwMinorVersion = 1;
    info->dwBuildNumber = 7601;
    info->dwPlatformId = 2;          /* VER_PLATFORM_WIN32_NT */
    snprintf(info->szCSDVersion, sizeof(info->szCSDVersion), "Service Pack 1");
    info->wServicePackMajor = 1;
    info->wServicePackMinor = 0;
    info->wSuiteMask = 0;
    info->wProductType = 1;          /* VER_NT_WORKSTATION */
    info->wReserved = 0;
    return 1;
}

int GetProductInfo(int major, int minor, int sp_major, int sp_minor, int *product_type)
{
    const char *value = getenv("KERNEL32_PRODUCT_TYPE");
    *product_type = value != NULL ? (int)strtol(value, NULL, 0) : 0;
    return 1;
}

int IsWow64Process(void *process, int *is_wow64)
{
    *is_wow64 = 0;
    return 1;
}

void *GetCurrentProcess(void)
{
    return (void *)-1;
}

int SetProcessWorkingSetSize(void *process, int minimum, int maximum)
{
    return 1;
}
