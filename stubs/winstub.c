/*
 * Stand-in for the Windows IME (imm32.dll) and the input functions of user32.dll, for running
 * KeitaiKeyBoard under Mono on Linux, where neither DLL exists. It is not Windows: it keeps one
 * composition string and one result string, has no kana-kanji dictionary (a convert request
 * leaves the reading as it is) and writes every composition change, commit and key to standard
 * error, where a user sees what the IME would show. The program reaches it through the dllmap
 * entries of KeitaiKeyBoard.exe.config (os="!windows", so Windows still loads its own DLLs).
 *
 * Messages reach the program's windows through Mono's own System.Windows.Forms.XplatUI, called
 * with the Mono embedding API; its symbols resolve from the running runtime.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/class.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>

#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define WM_CHAR 0x0102
#define WM_IME_COMPOSITION 0x010F
#define GCS_COMPSTR 0x0008
#define GCS_RESULTSTR 0x0800
#define SCS_SETSTR 0x0009
#define NI_COMPOSITIONSTR 0x0015
#define CPS_COMPLETE 1
#define CPS_CONVERT 2
#define CPS_CANCEL 4
#define INPUT_KEYBOARD 1
#define KEYEVENTF_KEYUP 0x0002
#define VK_RETURN 0x0D
#define VK_SHIFT 0x10
#define VK_CONTROL 0x11

#define TEXT_SIZE 4096

typedef struct {
    int32_t dx, dy;
    uint32_t mouseData, dwFlags, time;
    uintptr_t dwExtraInfo;
} MOUSEINPUT;

typedef struct {
    uint16_t wVk, wScan;
    uint32_t dwFlags, time;
    uintptr_t dwExtraInfo;
} KEYBDINPUT;

typedef struct {
    uint32_t type;
    union {
        MOUSEINPUT mi;
        KEYBDINPUT ki;
    } u;
} INPUT;

/* UTF-8, as the program reads them through its declarations without CharSet. */
static char composition[TEXT_SIZE];
static char result[TEXT_SIZE];
static void *ime_window;
static int contexts_held;
static uint32_t conversion_mode, sentence_mode;

static MonoClass *forms_class(const char *name)
{
    return mono_class_from_name(mono_image_loaded("System.Windows.Forms"), "System.Windows.Forms", name);
}

static MonoObject *invoke(MonoClass *klass, MonoObject *target, const char *name, int argc, void **args)
{
    MonoObject *exc = NULL;
    MonoObject *value = mono_runtime_invoke(mono_class_get_method_from_name(klass, name, argc),
                                            target, args, &exc);
    if (exc != NULL)
        mono_print_unhandled_exception(exc);
    return value;
}

static MonoObject *xplatui(const char *name, int argc, void **args)
{
    return invoke(forms_class("XplatUI"), NULL, name, argc, args);
}

/* The X11 driver's keyboard, which holds the key state and the input-method string. */
static MonoObject *keyboard(void)
{
    MonoClass *x11 = forms_class("XplatUIX11");
    MonoObject *value = NULL;
    mono_field_static_get_value(mono_class_vtable(mono_domain_get(), x11),
                                mono_class_get_field_from_name(x11, "Keyboard"), &value);
    return value;
}

static MonoClassField *keyboard_field(const char *name)
{
    return mono_class_get_field_from_name(forms_class("X11Keyboard"), name);
}

static void *xplatui_handle(const char *name)
{
    return *(void **)mono_object_unbox(xplatui(name, 0, NULL));
}

static intptr_t send_message(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    void *args[] = { &hwnd, &msg, &wparam, &lparam };
    MonoObject *value = xplatui("SendMessage", 4, args);
    return value != NULL ? *(intptr_t *)mono_object_unbox(value) : 0;
}

static void post_message(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    void *args[] = { &hwnd, &msg, &wparam, &lparam };
    xplatui("PostMessage", 4, args);
}

/* UTF-16 to UTF-8, at most TEXT_SIZE - 1 bytes. */
static void from_utf16(char *out, const uint16_t *in, int units)
{
    char *end = out + TEXT_SIZE - 4;
    for (int i = 0; i < units && out < end; i++) {
        uint32_t c = in[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < units)
            c = 0x10000 + ((c - 0xD800) << 10) + (in[++i] - 0xDC00);
        if (c < 0x80) {
            *out++ = (char)c;
        } else if (c < 0x800) {
            *out++ = (char)(0xC0 | (c >> 6));
            *out++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *out++ = (char)(0xE0 | (c >> 12));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        } else {
            *out++ = (char)(0xF0 | (c >> 18));
            *out++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *out = 0;
}

/* The composition becomes the result and the window gets WM_IME_COMPOSITION with
 * GCS_RESULTSTR. As on Windows, the default handling of that message then sends the result's
 * characters (WM_IME_CHAR, then WM_CHAR): Mono's X11 driver takes them from its keyboard's
 * string of the last input-method event, which holds the result for that one message. */
static void commit(void)
{
    MonoObject *previous = NULL;

    strcpy(result, composition);
    composition[0] = 0;
    fprintf(stderr, "ime: commit %s\n", result);
    mono_field_get_value(keyboard(), keyboard_field("stored_keyevent_string"), &previous);
    mono_field_set_value(keyboard(), keyboard_field("stored_keyevent_string"),
                         mono_string_new(mono_domain_get(), result));
    send_message(ime_window, WM_IME_COMPOSITION, 0, GCS_RESULTSTR);
    mono_field_set_value(keyboard(), keyboard_field("stored_keyevent_string"), previous);
}

int ImmGetContext(void *hwnd)
{
    ime_window = hwnd;
    contexts_held++;
    return 1;
}

int ImmReleaseContext(void *hwnd, int himc)
{
    contexts_held--;
    return 1;
}

/* Not in imm32.dll: how many contexts ImmGetContext gave out that ImmReleaseContext has not
 * taken back, for the tests to see that the program releases every one it takes. */
int winstub_contexts_held(void)
{
    return contexts_held;
}

/* With length 0 the size in bytes; else at most length bytes are copied. Mono's buffer for
 * a StringBuilder holds one byte more than its capacity, which takes the terminating zero. */
int ImmGetCompositionString(int himc, int index, char *buffer, int length)
{
    const char *text = index == GCS_RESULTSTR ? result : index == GCS_COMPSTR ? composition : "";
    int size = (int)strlen(text);
    if (length == 0)
        return size;
    if (size > length)
        size = length;
    memcpy(buffer, text, size);
    buffer[size] = 0;
    return size;
}

/* text is UTF-16 (the program declares this call CharSet.Unicode), length in bytes. */
int ImmSetCompositionString(int himc, int index, const uint16_t *text, int length,
                            const void *reading, int reading_length)
{
    if (index != SCS_SETSTR)
        return 0;
    if (text == NULL || length <= 0)
        composition[0] = 0;
    else
        from_utf16(composition, text, length / 2);
    fprintf(stderr, "ime: composition %s\n", composition);
    return 1;
}

int ImmNotifyIME(int himc, int action, int index, int value)
{
    if (action != NI_COMPOSITIONSTR)
        return 0;
    switch (index) {
    case CPS_COMPLETE:
        commit();
        return 1;
    case CPS_CONVERT:
        fprintf(stderr, "ime: convert %s (no dictionary: the reading stays)\n", composition);
        return 1;
    case CPS_CANCEL:
        composition[0] = 0;
        fprintf(stderr, "ime: cancel\n");
        return 1;
    }
    return 0;
}

int ImmGetOpenStatus(int himc)
{
    return 1;
}

int ImmSetConversionStatus(int himc, uint32_t conversion, uint32_t sentence)
{
    conversion_mode = conversion;
    sentence_mode = sentence;
    return 1;
}

int ImmGetConversionStatus(int himc, intptr_t *conversion, intptr_t *sentence)
{
    *conversion = conversion_mode;
    *sentence = sentence_mode;
    return 1;
}

int ImmSetCompositionWindow(int himc, const void *form)
{
    return 1;
}

/* As Windows' SendInput, each key changes the key state that the program reads (Shift and
 * Ctrl with another key work), then goes to the focused window; a key down is translated into
 * its character, as the message loop's TranslateMessage does. While a composition is open the
 * IME takes the keys, and Enter commits it. */
uint32_t SendInput(uint32_t count, const INPUT *inputs, int size)
{
    for (uint32_t i = 0; i < count; i++) {
        const INPUT *input = (const INPUT *)((const char *)inputs + (size_t)i * size);
        if (input->type != INPUT_KEYBOARD)
            continue;
        int vk = input->u.ki.wVk & 0xFF, scan = 0;
        int up = (input->u.ki.dwFlags & KEYEVENTF_KEYUP) != 0;
        MonoArray *key_state = NULL;
        mono_field_get_value(keyboard(), keyboard_field("key_state_table"), &key_state);
        *mono_array_addr(key_state, uint8_t, vk) = up ? 0 : 0x80;
        if (composition[0] && vk != VK_SHIFT && vk != VK_CONTROL) {
            fprintf(stderr, "key: 0x%02X %s (to the IME)\n", vk, up ? "up" : "down");
            if (vk == VK_RETURN && !up)
                commit();
            continue;
        }
        void *focus = xplatui_handle("GetFocus");
        fprintf(stderr, "key: 0x%02X %s to window %p\n", vk, up ? "up" : "down", focus);
        if (focus == NULL)
            continue;
        send_message(focus, up ? WM_KEYUP : WM_KEYDOWN, vk, up ? (intptr_t)0xC0000001 : 1);
        if (!up) {
            MonoString *text = NULL;
            void *args[] = { &vk, &scan, &text };
            invoke(forms_class("X11Keyboard"), keyboard(), "EnsureLayoutInitialized", 0, NULL);
            MonoObject *length = invoke(forms_class("X11Keyboard"), keyboard(), "ToUnicode", 3, args);
            if (*(int *)mono_object_unbox(length) == 1)
                post_message(focus, WM_CHAR, mono_string_chars(text)[0], 1);
        }
    }
    return count;
}

void *GetForegroundWindow(void)
{
    return xplatui_handle("GetActive");
}

int SetForegroundWindow(void *hwnd)
{
    void *args[] = { &hwnd };
    fprintf(stderr, "user32: SetForegroundWindow %p\n", hwnd);
    xplatui("Activate", 1, args);
    return 1;
}

/* Every window here belongs to this program's one UI thread. */
uint32_t GetWindowThreadProcessId(void *hwnd, int process_id)
{
    return (uint32_t)syscall(SYS_gettid);
}

int AttachThreadInput(uint32_t attach, uint32_t attach_to, int yes)
{
    fprintf(stderr, "user32: AttachThreadInput %u %s %u\n", attach, yes ? "to" : "from", attach_to);
    return 1;
}

intptr_t SendMessage(void *hwnd, int msg, int wparam, intptr_t lparam)
{
    return send_message(hwnd, msg, wparam, lparam);
}
