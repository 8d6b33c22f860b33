// Stand-in for the Windows session API that ProcessHelper calls (wtsapi32 WTSEnumerateSessions/WTSQuerySessionInformation/WTSFreeMemory/WTSQueryUserToken, advapi32 CreateProcessAsUser, kernel32 CloseHandle): the sessions are the lines "<id> <user>" of sessions.txt in the folder of this library (the program folder, where the SharpRDP stand-in adds them), and a process is started as a local process.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <signal.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

typedef struct { int SessionId; const char *pWinStationName; int State; } WTS_SESSION_INFO;
typedef struct { void *hProcess; void *hThread; int dwProcessId; int dwThreadId; } PROCESS_INFORMATION;
/* Every handle (user token, process, thread) is one of these: the session it belongs to, and the process. */
typedef struct { int session; int pid; } HANDLE_STAND_IN;

enum { WTSActive = 0 };
enum { WTSUserName = 5 };

static HANDLE_STAND_IN *new_handle(int session, int pid)
{
    HANDLE_STAND_IN *handle = malloc(sizeof(HANDLE_STAND_IN));
    *handle = (HANDLE_STAND_IN){ session, pid };
    return handle;
}

/* sessions.txt in the folder of this library; NULL when there is none. */
static FILE *open_sessions(void)
{
    char path[4096];
    Dl_info info;
    dladdr((void *)open_sessions, &info);
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *name = strrchr(path, '/');
    name = name ? name + 1 : path;
    snprintf(name, path + sizeof path - name, "sessions.txt");
    return fopen(path, "r");
}

/* Waits for a started process to end, so that it leaves no zombie (Mono reaps only the processes it starts itself). */
static void *wait_for(void *pid)
{
    waitpid((pid_t)(intptr_t)pid, NULL, 0);
    return NULL;
}

/* The next "<id> <user>" line of the file; 0 at its end. */
static int next_session(FILE *file, int *id, char *user, size_t size)
{
    char line[4096];
    while (file && fgets(line, sizeof line, file))
    {
        char *name;
        *id = (int)strtol(line, &name, 10);
        if (name == line || *name != ' ')
            continue;
        snprintf(user, size, "%s", name + 1);
        user[strcspn(user, "\r\n")] = 0;
        return 1;
    }
    return 0;
}

/* The user of the session into user; 0 for a session that is not in the file. */
static int find_session(int session, char *user, size_t size)
{
    FILE *file = open_sessions();
    int id, found = 0;
    while (!found && next_session(file, &id, user, size))
        found = id == session;
    if (file)
        fclose(file);
    return found;
}

/* Every session of the file, all active; free with WTSFreeMemory. */
int WTSEnumerateSessions(void *server, int reserved, int version, WTS_SESSION_INFO **sessions, int *count)
{
    FILE *file = open_sessions();
    char user[4096];
    int id;
    *sessions = NULL;
    *count = 0;
    while (next_session(file, &id, user, sizeof user))
    {
        *sessions = realloc(*sessions, (*count + 1) * sizeof(WTS_SESSION_INFO));
        (*sessions)[(*count)++] = (WTS_SESSION_INFO){ id, "RDP-Tcp", WTSActive };
    }
    if (file)
        fclose(file);
    return 1;
}

/* WTSUserName only: the user name of the session; false for a session that is not in the file. */
int WTSQuerySessionInformation(void *server, int session, int info_class, char **buffer, int *bytes)
{
    char user[4096];
    if (info_class != WTSUserName || !find_session(session, user, sizeof user))
        return 0;
    *buffer = strdup(user);
    *bytes = (int)strlen(user) + 1;
    return 1;
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}

/* The token names the session; false for a session that is not in the file. */
int WTSQueryUserToken(int session, HANDLE_STAND_IN **token)
{
    char user[4096];
    if (!find_session(session, user, sizeof user))
        return 0;
    *token = new_handle(session, 0);
    return 1;
}

/* Runs the command line through /bin/sh -c in the directory, with USERNAME and SESSIONNAME of the token's session
   as a user's environment would have them (the application name, the attributes, the flags, the environment
   block and the startup info are not used), and logs what it was asked. */
int CreateProcessAsUser(HANDLE_STAND_IN *token, const char *application, const char *command_line, void *process_attributes,
    void *thread_attributes, int inherit_handles, int creation_flags, void *environment, const char *directory,
    void *startup_info, PROCESS_INFORMATION *information)
{
    char user[4096], username[4200], sessionname[32];
    if (!find_session(token->session, user, sizeof user))
        return 0;
    snprintf(username, sizeof username, "USERNAME=%s", user);
    snprintf(sessionname, sizeof sessionname, "SESSIONNAME=%d", token->session);

    size_t n = 0, count = 0;
    while (environ[count])
        count++;
    char **env = calloc(count + 3, sizeof(char *));
    for (size_t i = 0; i < count; i++)
        if (strncmp(environ[i], "USERNAME=", 9) && strncmp(environ[i], "SESSIONNAME=", 12))
            env[n++] = environ[i];
    env[n++] = username;
    env[n++] = sessionname;

    printf("CreateProcessAsUser (session stand-in): session %d (%s): %s in %s\n", token->session, user, command_line, directory);
    fflush(stdout);

    posix_spawn_file_actions_t actions;
    posix_spawn_file_actions_init(&actions);
    if (directory)
        posix_spawn_file_actions_addchdir_np(&actions, directory);
    char *argv[] = { "sh", "-c", (char *)command_line, NULL };
    pid_t pid;
    int failed = posix_spawn(&pid, "/bin/sh", &actions, NULL, argv, env);
    posix_spawn_file_actions_destroy(&actions);
    free(env);
    if (failed)
        return 0;

    /* the waiting thread takes no signal meant for the runtime's threads */
    sigset_t all, old;
    pthread_t thread;
    sigfillset(&all);
    pthread_sigmask(SIG_SETMASK, &all, &old);
    if (!pthread_create(&thread, NULL, wait_for, (void *)(intptr_t)pid))
        pthread_detach(thread);
    pthread_sigmask(SIG_SETMASK, &old, NULL);

    *information = (PROCESS_INFORMATION){ new_handle(token->session, pid), new_handle(token->session, pid), pid, pid };
    return 1;
}

int CloseHandle(HANDLE_STAND_IN *handle)
{
    if (!handle)
        return 0;
    free(handle);
    return 1;
}
