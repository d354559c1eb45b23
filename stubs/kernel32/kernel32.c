/* Stand-in for Windows' kernel32.dll: the two calls WebAuto makes. Built by WebAuto/WebAuto.csproj
   into libkernel32.so, which WebAuto.exe.config maps kernel32.dll to (dllmap). */
static unsigned int error_mode;

/* A process here already has its terminal as its console: nothing to create. */
int AllocConsole(void) { return 1; }

/* Keeps the mode and gives back the previous one, as ErrorModeContext expects. */
unsigned int SetErrorMode(unsigned int mode) { unsigned int old = error_mode; error_mode = mode; return old; }
