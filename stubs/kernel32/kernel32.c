/*
 * Stand-in for the two kernel32 profile-string functions that IniFile calls by DllImport, for Mono
 * on Linux, whose kernel32.dll has neither. Built as libkernel32.so and joined by the dllmap in the
 * editor's App.config. Sections and keys match without regard to case and surrounding spaces, a
 * line starting with ';' is a comment, and the value is the trimmed text after the first '='.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static void trim(const char **text, size_t *length) {
    while (*length > 0 && isspace((unsigned char)**text)) {
        (*text)++;
        (*length)--;
    }
    while (*length > 0 && isspace((unsigned char)(*text)[*length - 1])) {
        (*length)--;
    }
}

static int same(const char *text, size_t length, const char *name) {
    size_t nameLength = strlen(name);
    trim(&text, &length);
    trim(&name, &nameLength);
    return length == nameLength && strncasecmp(text, name, length) == 0;
}

/* Reads the file's lines without their line ends; *crlf tells whether they ended in "\r\n". */
static char **load(const char *file, int *count, int *crlf) {
    char **lines = NULL;
    char *data, *line, *end;
    long size;
    FILE *stream = fopen(file, "rb");
    *count = 0;
    *crlf = 0;
    if (stream == NULL) {
        return NULL;
    }
    fseek(stream, 0, SEEK_END);
    size = ftell(stream);
    rewind(stream);
    data = calloc(size + 1, 1);
    size = (long)fread(data, 1, size, stream);
    fclose(stream);
    for (line = data; line < data + size; line = end + 1) {
        end = strchr(line, '\n');
        if (end == NULL) {
            end = data + size;
        }
        *end = '\0';
        if (end > line && end[-1] == '\r') {
            end[-1] = '\0';
            *crlf = 1;
        }
        lines = realloc(lines, (*count + 1) * sizeof *lines);
        lines[(*count)++] = strdup(line);
    }
    free(data);
    return lines;
}

static void unload(char **lines, int count) {
    while (count > 0) {
        free(lines[--count]);
    }
    free(lines);
}

/*
 * Finds the key in the first section of that name: returns its line or -1, and sets *header to the
 * section's header line (-1 where it is missing) and *last to its last line that is not blank.
 */
static int find(char **lines, int count, const char *section, const char *key, int *header, int *last) {
    int i;
    *header = *last = -1;
    for (i = 0; i < count; i++) {
        const char *text = lines[i], *equals = strchr(text, '=');
        size_t length = strlen(text);
        trim(&text, &length);
        if (length > 0 && text[0] == '[') {
            const char *close = memchr(text, ']', length);
            if (*header >= 0) {
                break;
            }
            if (close != NULL && same(text + 1, close - text - 1, section)) {
                *header = *last = i;
            }
        } else if (*header >= 0 && length > 0) {
            if (text[0] != ';' && equals != NULL && same(text, equals - text, key)) {
                return i;
            }
            *last = i;
        }
    }
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
                            char *buffer, int size, const char *file) {
    int count, crlf, header, last, line;
    char **lines = load(file, &count, &crlf);
    const char *value = defaultValue != NULL ? defaultValue : "";
    size_t length;
    line = find(lines, count, section, key, &header, &last);
    if (line >= 0) {
        value = strchr(lines[line], '=') + 1;
    }
    length = strlen(value);
    trim(&value, &length);
    if (size <= 0) {
        unload(lines, count);
        return 0;
    }
    if (length > (size_t)size - 1) {
        length = size - 1;
    }
    memcpy(buffer, value, length);
    buffer[length] = '\0';
    unload(lines, count);
    return (int)length;
}

/* A null value removes the key's line; otherwise the key is replaced or added. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file) {
    int count, crlf, header, last, line, i;
    char **lines = load(file, &count, &crlf);
    const char *end;
    FILE *stream;
    line = find(lines, count, section, key, &header, &last);
    if (value == NULL && line < 0) {
        unload(lines, count);
        return 1;
    }
    stream = fopen(file, "wb");
    if (stream == NULL) {
        unload(lines, count);
        return 0;
    }
    end = crlf ? "\r\n" : "\n";
    for (i = 0; i < count; i++) {
        if (i != line) {
            fprintf(stream, "%s%s", lines[i], end);
        } else if (value != NULL) {
            fprintf(stream, "%s=%s%s", key, value, end);
        }
        if (i == last && line < 0) {
            fprintf(stream, "%s=%s%s", key, value, end);
        }
    }
    if (header < 0) {
        fprintf(stream, "[%s]%s%s=%s%s", section, end, key, value, end);
    }
    unload(lines, count);
    return fclose(stream) == 0;
}
