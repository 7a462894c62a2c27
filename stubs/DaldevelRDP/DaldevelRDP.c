/* Stand-in for DaldevelRDP, the native FreeRDP glue: a plain RDP client that keeps its settings, reaches the host over TCP, paints a frame and carries input and clipboard as text lines. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <stdarg.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

#define WAIT_OBJECT_0 0x00000000
#define WAIT_TIMEOUT 0x00000102
#define WAIT_FAILED -1

typedef void (*region_updated_fn)(void *context, int x, int y, int width, int height);
typedef int (*authenticate_fn)(void *context, char **username, char **password, char **domain);
typedef void (*clipboard_update_fn)(void *context, void *buffer, int length);
typedef void (*error_fn)(void *context, int code);
typedef int (*verify_certificate_fn)(void *context, const char *subject, const char *issuer, const char *fingerprint);
typedef int (*verify_x509_certificate_fn)(void *context, void *data, int length, const char *hostname, int port, uint32_t flags);
typedef void (*new_cursor_fn)(void *context, uint32_t id, void *data, int x, int y, int w, int h, int hotX, int hotY);
typedef void *(*free_cursor_fn)(void *context, uint32_t id);
typedef void (*set_cursor_fn)(void *context, uint32_t id);
typedef void (*default_cursor_fn)(void *context);

struct drive
{
	char *name;
	char *path;
	struct drive *next;
};

struct instance
{
	/* Settings, kept as given. */
	char *hostname, *username, *password, *domain;
	uint32_t width, height, color_depth, port;
	int codec_level, security;
	int console_mode, restricted_admin_mode;
	char *pre_connection_blob;
	int redirect_clipboard, smart_sizing, keyboard_layout;
	int redirect_all_drives, redirect_home_drive, redirect_audio, redirect_capture;
	struct drive *drives;
	char *gateway_hostname, *gateway_username, *gateway_password, *gateway_domain;
	uint32_t gateway_port;
	int gateway_bypass_local;
	char *data_directory;

	/* Callbacks. */
	region_updated_fn on_region_updated;
	authenticate_fn on_authenticate, on_gateway_authenticate;
	clipboard_update_fn on_clipboard_update;
	error_fn on_error;
	verify_certificate_fn on_verify_certificate;
	verify_x509_certificate_fn on_verify_x509_certificate;
	new_cursor_fn on_new_cursor;
	free_cursor_fn on_free_cursor;
	set_cursor_fn on_set_cursor;
	default_cursor_fn on_default_cursor;

	/* Connection. */
	pthread_mutex_t lock;
	int fd;
	int painted;
	char input[4096];
	size_t input_length;
};

static void set_string(char **field, const char *value)
{
	free(*field);
	*field = strdup(value ? value : "");
}

EXPORT struct instance *csharp_freerdp_new(void)
{
	struct instance *inst = calloc(1, sizeof(struct instance));

	if (!inst)
		return NULL;

	pthread_mutex_init(&inst->lock, NULL);
	inst->fd = -1;
	return inst;
}

EXPORT void csharp_freerdp_set_data_directory(struct instance *inst, const char *home)
{
	set_string(&inst->data_directory, home);
}

EXPORT int csharp_freerdp_set_console_mode(struct instance *inst, int console_mode, int restricted_admin_mode)
{
	inst->console_mode = console_mode;
	inst->restricted_admin_mode = restricted_admin_mode;
	return 1;
}

EXPORT int csharp_freerdp_set_hyperv_info(struct instance *inst, const char *pcb)
{
	set_string(&inst->pre_connection_blob, pcb);
	return 1;
}

EXPORT int csharp_freerdp_set_redirect_clipboard(struct instance *inst, int redirect)
{
	inst->redirect_clipboard = redirect;
	return 1;
}

EXPORT int csharp_freerdp_set_connection_info(struct instance *inst, const char *hostname, const char *username,
	const char *password, const char *domain, uint32_t width, uint32_t height, uint32_t color_depth, uint32_t port,
	int codec_level, int security)
{
	set_string(&inst->hostname, hostname);
	set_string(&inst->username, username);
	set_string(&inst->password, password);
	set_string(&inst->domain, domain);
	inst->width = width;
	inst->height = height;
	inst->color_depth = color_depth;
	inst->port = port;
	inst->codec_level = codec_level;
	inst->security = security;
	return 1;
}

EXPORT int csharp_freerdp_set_smart_sizing(struct instance *inst, int smart_sizing)
{
	inst->smart_sizing = smart_sizing;
	return 1;
}

EXPORT int csharp_freerdp_set_keyboard_layout(struct instance *inst, int layout)
{
	inst->keyboard_layout = layout;
	return 1;
}

EXPORT void csharp_freerdp_set_redirect_all_drives(struct instance *inst, int redirect)
{
	inst->redirect_all_drives = redirect;
}

EXPORT int csharp_freerdp_set_redirect_home_drive(struct instance *inst, int redirect)
{
	inst->redirect_home_drive = redirect;
	return 1;
}

EXPORT void csharp_freerdp_redirect_drive(struct instance *inst, const char *name, const char *path)
{
	struct drive *drive = calloc(1, sizeof(struct drive));

	if (!drive)
		return;

	set_string(&drive->name, name);
	set_string(&drive->path, path);
	drive->next = inst->drives;
	inst->drives = drive;
}

EXPORT int csharp_freerdp_set_redirect_audio(struct instance *inst, int redirect_audio, int redirect_capture)
{
	inst->redirect_audio = redirect_audio;
	inst->redirect_capture = redirect_capture;
	return 1;
}

EXPORT int csharp_freerdp_set_gateway_settings(struct instance *inst, const char *hostname, uint32_t port,
	const char *username, const char *password, const char *domain, int bypass_local)
{
	set_string(&inst->gateway_hostname, hostname);
	inst->gateway_port = port;
	set_string(&inst->gateway_username, username);
	set_string(&inst->gateway_password, password);
	set_string(&inst->gateway_domain, domain);
	inst->gateway_bypass_local = bypass_local;
	return 1;
}

EXPORT void csharp_freerdp_set_on_region_updated(struct instance *inst, region_updated_fn fn)
{
	inst->on_region_updated = fn;
}

EXPORT void csharp_set_on_authenticate(struct instance *inst, authenticate_fn fn)
{
	inst->on_authenticate = fn;
}

EXPORT void csharp_set_on_gateway_authenticate(struct instance *inst, authenticate_fn fn)
{
	inst->on_gateway_authenticate = fn;
}

EXPORT void csharp_set_on_clipboard_update(struct instance *inst, clipboard_update_fn fn)
{
	inst->on_clipboard_update = fn;
}

EXPORT void csharp_set_on_error(struct instance *inst, error_fn fn)
{
	inst->on_error = fn;
}

EXPORT void csharp_set_on_verify_certificate(struct instance *inst, verify_certificate_fn fn)
{
	inst->on_verify_certificate = fn;
}

EXPORT void csharp_set_on_verify_x509_certificate(struct instance *inst, verify_x509_certificate_fn fn)
{
	inst->on_verify_x509_certificate = fn;
}

EXPORT void csharp_set_on_cursor_notifications(struct instance *inst, new_cursor_fn new_cursor, free_cursor_fn free_cursor,
	set_cursor_fn set_cursor, default_cursor_fn default_cursor)
{
	inst->on_new_cursor = new_cursor;
	inst->on_free_cursor = free_cursor;
	inst->on_set_cursor = set_cursor;
	inst->on_default_cursor = default_cursor;
}

/* Writes one line to the host; input and clipboard travel this way. */
static void send_line(struct instance *inst, const char *format, ...) __attribute__((format(printf, 2, 3)));

static void send_line(struct instance *inst, const char *format, ...)
{
	char *line = NULL;
	va_list args;
	int length;

	va_start(args, format);
	length = vasprintf(&line, format, args);
	va_end(args);

	if (length < 0)
		return;

	pthread_mutex_lock(&inst->lock);
	if (inst->fd >= 0)
	{
		const char *p = line;
		size_t left = (size_t)length;

		while (left > 0)
		{
			ssize_t sent = send(inst->fd, p, left, MSG_NOSIGNAL);

			if (sent < 0 && errno == EINTR)
				continue;
			if (sent <= 0)
				break;
			p += sent;
			left -= (size_t)sent;
		}
	}
	pthread_mutex_unlock(&inst->lock);
	free(line);
}

/* Reaches the host and port over TCP (3389 when no port is set); returns 1 when connected, 0 otherwise. */
EXPORT int csharp_freerdp_connect(struct instance *inst)
{
	struct addrinfo hints, *addresses, *address;
	char port[16];
	int fd = -1;

	if (!inst->hostname || !*inst->hostname)
		return 0;

	memset(&hints, 0, sizeof(hints));
	hints.ai_family = AF_UNSPEC;
	hints.ai_socktype = SOCK_STREAM;
	snprintf(port, sizeof(port), "%u", inst->port ? inst->port : 3389);

	if (getaddrinfo(inst->hostname, port, &hints, &addresses) != 0)
		return 0;

	for (address = addresses; address; address = address->ai_next)
	{
		fd = socket(address->ai_family, address->ai_socktype | SOCK_CLOEXEC, address->ai_protocol);

		if (fd < 0)
			continue;
		if (connect(fd, address->ai_addr, address->ai_addrlen) == 0)
			break;

		close(fd);
		fd = -1;
	}

	freeaddrinfo(addresses);

	if (fd < 0)
		return 0;

	pthread_mutex_lock(&inst->lock);
	inst->fd = fd;
	inst->painted = 0;
	inst->input_length = 0;
	pthread_mutex_unlock(&inst->lock);

	send_line(inst, "HELLO user=%s domain=%s size=%ux%u depth=%u\n", inst->username ? inst->username : "",
		inst->domain ? inst->domain : "", inst->width, inst->height, inst->color_depth);
	return 1;
}

EXPORT void csharp_freerdp_disconnect(struct instance *inst)
{
	pthread_mutex_lock(&inst->lock);
	if (inst->fd >= 0)
	{
		shutdown(inst->fd, SHUT_RDWR);
		close(inst->fd);
		inst->fd = -1;
	}
	pthread_mutex_unlock(&inst->lock);
}

/* Waits briefly for the host's socket: WAIT_OBJECT_0 when it has something to read, WAIT_TIMEOUT otherwise. */
EXPORT int csharp_waitforsingleobject(struct instance *inst)
{
	struct pollfd pfd;

	pthread_mutex_lock(&inst->lock);
	pfd.fd = inst->fd;
	pthread_mutex_unlock(&inst->lock);

	if (pfd.fd < 0)
		return WAIT_FAILED;

	pfd.events = POLLIN;
	pfd.revents = 0;
	return poll(&pfd, 1, 100) > 0 ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
}

/* The frame the stand-in renders: 32-bit BGRA, blue from x, green from y, red from x ^ y, opaque. */
static void paint(struct instance *inst, uint8_t *buffer)
{
	uint32_t x, y;

	for (y = 0; y < inst->height; y++)
	{
		uint8_t *row = buffer + (size_t)y * inst->width * 4;

		for (x = 0; x < inst->width; x++)
		{
			row[x * 4 + 0] = (uint8_t)x;
			row[x * 4 + 1] = (uint8_t)y;
			row[x * 4 + 2] = (uint8_t)(x ^ y);
			row[x * 4 + 3] = 0xFF;
		}
	}
}

/* Hands each line the host sent to the clipboard callback (NUL-terminated, length counting the NUL). */
static void deliver_lines(struct instance *inst, int flush)
{
	char *start = inst->input;
	char *end = inst->input + inst->input_length;
	char *newline;

	while ((newline = memchr(start, '\n', (size_t)(end - start))) != NULL || (flush && start < end))
	{
		char *stop = newline ? newline : end;
		size_t length = (size_t)(stop - start);
		char *text;

		if (length > 0 && start[length - 1] == '\r')
			length--;

		text = malloc(length + 1);
		if (text)
		{
			memcpy(text, start, length);
			text[length] = '\0';
			if (inst->on_clipboard_update)
				inst->on_clipboard_update(inst, text, (int)length + 1);
			free(text);
		}

		start = newline ? newline + 1 : end;
	}

	inst->input_length = (size_t)(end - start);
	memmove(inst->input, start, inst->input_length);
}

/* One turn of the session: paints the frame once and reports it, reads what the host sent.
 * Returns 1 while connected, -1 once the host has closed the connection. */
EXPORT int csharp_check_event_handles(struct instance *inst, void *buffer)
{
	int fd;

	pthread_mutex_lock(&inst->lock);
	fd = inst->fd;
	pthread_mutex_unlock(&inst->lock);

	if (fd < 0)
		return -1;

	if (!inst->painted && buffer)
	{
		paint(inst, buffer);
		inst->painted = 1;

		if (inst->on_region_updated)
			inst->on_region_updated(inst, 0, 0, (int)inst->width, (int)inst->height);
	}

	for (;;)
	{
		ssize_t received = recv(fd, inst->input + inst->input_length, sizeof(inst->input) - inst->input_length,
			MSG_DONTWAIT);

		if (received == 0)
		{
			deliver_lines(inst, 1);
			return -1;
		}
		if (received < 0)
		{
			if (errno == EINTR)
				continue;
			if (errno == EAGAIN || errno == EWOULDBLOCK)
				break;
			return -1;
		}

		inst->input_length += (size_t)received;
		deliver_lines(inst, inst->input_length == sizeof(inst->input));
	}

	return 1;
}

EXPORT void csharp_freerdp_send_scancode(struct instance *inst, int flags, uint32_t scancode)
{
	send_line(inst, "KEY %d %u\n", flags, scancode);
}

EXPORT void csharp_freerdp_send_unicode(struct instance *inst, int unicode)
{
	send_line(inst, "UNICODE %d\n", unicode);
}

EXPORT void csharp_freerdp_send_cursor_event(struct instance *inst, int x, int y, int flags)
{
	send_line(inst, "MOUSE %d %d %d\n", flags, x, y);
}

EXPORT void csharp_freerdp_send_clipboard_data(struct instance *inst, const char *text, int length)
{
	send_line(inst, "CLIPBOARD %s\n", text ? text : "");
}

/* Named POSIX shared memory for the frame buffer of a sandboxed session. */
EXPORT int csharp_create_shared_buffer(const char *name, int size)
{
	int fd = shm_open(name, O_CREAT | O_RDWR, 0600);

	if (fd < 0)
		return 0;

	if (ftruncate(fd, size) != 0)
	{
		close(fd);
		shm_unlink(name);
		return 0;
	}

	close(fd);
	return 1;
}

EXPORT void csharp_destroy_shared_buffer(const char *name)
{
	shm_unlink(name);
}
