/* Stand-in for Windows' kernel32.dll, which Linux lacks: IsRunning calls its
   GetShortPathName. Linux file systems have no 8.3 names, so a path that exists
   is its own short name. .NET hands the strings over as UTF-16. */
#include <iconv.h>
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

unsigned int GetShortPathName(const uint16_t *path, uint16_t *shortPath, unsigned int shortPathLength)
{
    size_t length = 0;
    while (path[length])
        length++;

    char utf8[3 * length + 1], *in = (char *)path, *out = utf8;
    size_t inLeft = 2 * length, outLeft = 3 * length;
    iconv_t toUtf8 = iconv_open("UTF-8", "UTF-16LE");
    size_t converted = iconv(toUtf8, &in, &inLeft, &out, &outLeft);
    iconv_close(toUtf8);
    *out = 0;

    struct stat status;
    if (converted == (size_t)-1 || stat(utf8, &status) != 0)
        return 0;
    if (shortPathLength <= length)
        return length + 1;
    memcpy(shortPath, path, 2 * (length + 1));
    return length;
}
