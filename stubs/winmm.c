/* Stand-in for Windows' winmm.dll (the host's sound device), not part of the project.
 * QCPROMeas.Sound calls PlaySound through [DllImport("winmm.dll")]; Mono finds this library,
 * built as libwinmm.so, on LD_LIBRARY_PATH. It plays nothing: each call writes one line, the
 * sound name (or "(null)") and the flags in hex, to the file named by WINMM_LOG, or to
 * standard error when that is not set, and returns 1 as a successful PlaySound does. */
#include <stdio.h>
#include <stdlib.h>

int PlaySound(const char *name, void *hmod, unsigned int flags)
{
    const char *path = getenv("WINMM_LOG");
    FILE *out = path ? fopen(path, "a") : stderr;

    (void)hmod;
    if (!out)
        return 0;
    fprintf(out, "%s 0x%x\n", name ? name : "(null)", flags);
    if (out != stderr)
        fclose(out);
    return 1;
}
