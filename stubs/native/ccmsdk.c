/*
 * Stand-in for CCMSDK.dll, the client engine's session SDK, which answers a running session's ICA
 * profile strings; there is no client engine here. Built as libCCMSDK.so, which Mono loads for that name.
 *
 * The sessions' profiles come from a file named by the environment variable CCMSDK_PROFILE, read on
 * every call: one line per value, "SESSIONID.NAME=VALUE", NAME being one of ServerName, ConnectionBar,
 * InitialProgram and UniqueId (the CCMIcaProfileStringOption values 0 to 3). Example: "7.UniqueId=desk-7".
 * The string handed back is allocated with malloc, which Marshal.FreeCoTaskMem frees under Mono.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CCM_OK 0
#define CCM_NOT_FOUND 1

static const char *const option_names[] = { "ServerName", "ConnectionBar", "InitialProgram", "UniqueId" };

int CCMGetIcaProfileString(unsigned int sessionId, unsigned int option, char **value)
{
    const char *path = getenv("CCMSDK_PROFILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[4096], name[64];
    unsigned int lineSession;
    int consumed, result = CCM_NOT_FOUND;

    *value = NULL;
    if (file == NULL || option >= sizeof option_names / sizeof option_names[0]) {
        if (file)
            fclose(file);
        return CCM_NOT_FOUND;
    }

    while (result != CCM_OK && fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = '\0';
        if (sscanf(line, "%u.%63[^=]=%n", &lineSession, name, &consumed) == 2 &&
            lineSession == sessionId && strcmp(name, option_names[option]) == 0) {
            *value = strdup(line + consumed);
            result = CCM_OK;
        }
    }
    fclose(file);
    return result;
}
