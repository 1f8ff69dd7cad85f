/*
 * archivers.c - stand-in for the Windows archiver DLLs unzip32.dll, unlha32.dll,
 * cab32.dll and tar32.dll, which src/CommonArchivers calls and which can't be had
 * outside Windows. The build compiles this file once per DLL, as libunzip32.so,
 * libunlha32.so, libcab32.so and libtar32.so, with PREFIX set to UnZip, Unlha,
 * Cab or Tar and FORMAT_ZIP, FORMAT_LHA, FORMAT_CAB or FORMAT_TAR (tar with
 * gzip). Each library reads only its own format, through libarchive, and exports
 * only the functions Norvitix calls. As on Windows, '\' and '/' both separate
 * paths and member names.
 */
#include <archive.h>
#include <archive_entry.h>
#include <ctype.h>
#include <fnmatch.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CONCAT2(a, b) a##b
#define CONCAT(a, b) CONCAT2(a, b)
#define API(name) CONCAT(PREFIX, name)	/* every function not static is exported */

#if defined(FORMAT_LHA)
#define COMMAND_WORD 1	/* unlha32 takes a command word ("e" or "x") before the archive */
#else
#define COMMAND_WORD 0
#endif

/* values of Archiver.Result */
#define RESULT_SUCCESS		0
#define RESULT_FIND_END		(-1)
#define ERROR_FILE_OPEN		0x800d
#define ERROR_ARC_FILE_OPEN	0x8018
#define ERROR_CANNOT_READ	0x801a
#define ERROR_COMMAND_NAME	0x801c
#define ERROR_HARC_IS_NOT_OPENED 0x8021
#define ERROR_NOT_FIND_FILE	0x8031

/* an archive opened by OpenArchive and the member FindFirst / FindNext stand on */
struct harc {
	struct archive *reader;
	char *file_name;
	char *wild_name;
	char *name;
	unsigned int size;
	unsigned int write_time;
	unsigned int create_time;
};

static int running;

static void to_slashes(char *path)
{
	for (; *path; path++) {
		if (*path == '\\') *path = '/';
	}
}

static struct archive *open_reader(const char *file_name)
{
	struct archive *reader = archive_read_new();
	char *path = strdup(file_name);

	to_slashes(path);
#if defined(FORMAT_ZIP)
	archive_read_support_format_zip(reader);
#elif defined(FORMAT_LHA)
	archive_read_support_format_lha(reader);
#elif defined(FORMAT_CAB)
	archive_read_support_format_cab(reader);
#else
	archive_read_support_filter_gzip(reader);
	archive_read_support_format_tar(reader);
#endif
	if (archive_read_open_filename(reader, path, 10240) != ARCHIVE_OK) {
		archive_read_free(reader);
		reader = NULL;
	}
	free(path);
	return reader;
}

/* a member's name as it is compared: '/' separators and no leading separator */
static void to_member_name(char *name)
{
	to_slashes(name);
	while (name[0] == '/') memmove(name, name + 1, strlen(name));
}

static char *member_name(struct archive_entry *entry)
{
	const char *name = archive_entry_pathname_utf8(entry);
	char *result;

	if (name == NULL) name = archive_entry_pathname(entry);
	result = strdup(name != NULL ? name : "");
	to_member_name(result);
	return result;
}

/* "*.*" matches every member, as on Windows */
static int wild_match(const char *wild_name, const char *name)
{
	if (wild_name == NULL || *wild_name == '\0' || strcmp(wild_name, "*") == 0 || strcmp(wild_name, "*.*") == 0) {
		return 1;
	}
	return strcmp(wild_name, name) == 0 || fnmatch(wild_name, name, 0) == 0;
}

/* ---------------------------------------------------------------- information */

unsigned short API(GetVersion)(void)
{
	return 100;
}

int API(GetRunning)(void)
{
	return running;
}

int API(CheckArchive)(const char *file_name, int mode)
{
	struct archive *reader = open_reader(file_name);
	struct archive_entry *entry;
	int result;

	(void)mode;
	if (reader == NULL) return 0;
	result = archive_read_next_header(reader, &entry) == ARCHIVE_OK;
	archive_read_free(reader);
	return result;
}

/* ---------------------------------------------------------------- command */

/* next word of the command line; quotes group and are dropped, with no escapes */
static int next_word(const char **line, char *word, size_t size, int *quoted)
{
	size_t n = 0;
	int in_quote = 0;

	while (isspace((unsigned char)**line)) (*line)++;
	if (**line == '\0') return 0;
	*quoted = **line == '"';
	while (**line != '\0' && (in_quote || !isspace((unsigned char)**line))) {
		if (**line == '"') {
			in_quote = !in_quote;
		} else if (n + 1 < size) {
			word[n++] = **line;
		}
		(*line)++;
	}
	word[n] = '\0';
	return 1;
}

static int write_member(struct archive *reader, const char *folder, const char *name)
{
	const char *last_separator = strrchr(name, '/');
	const char *bare_name = last_separator != NULL ? last_separator + 1 : name;
	size_t length = strlen(folder);
	char *path = malloc(length + strlen(bare_name) + 2);
	const void *block;
	size_t block_size;
	la_int64_t offset;
	int status;
	FILE *file;

	sprintf(path, "%s%s%s", folder, length > 0 && folder[length - 1] != '/' ? "/" : "", bare_name);
	file = fopen(path, "wb");
	free(path);
	if (file == NULL) return ERROR_FILE_OPEN;
	while ((status = archive_read_data_block(reader, &block, &block_size, &offset)) == ARCHIVE_OK) {
		fwrite(block, 1, block_size, file);
	}
	fclose(file);
	return status == ARCHIVE_EOF ? RESULT_SUCCESS : ERROR_CANNOT_READ;
}

/* extracts the named members of the archive into the folder under their bare names */
static int extract(const char *file_name, const char *folder, char **members, int count)
{
	struct archive *reader = open_reader(file_name);
	struct archive_entry *entry;
	int result = RESULT_SUCCESS, found = 0, i;

	if (reader == NULL) return ERROR_ARC_FILE_OPEN;
	while (result == RESULT_SUCCESS && archive_read_next_header(reader, &entry) == ARCHIVE_OK) {
		char *name = member_name(entry);
		for (i = 0; i < count; i++) {
			if (wild_match(members[i], name)) {
				result = write_member(reader, folder, name);
				found++;
				break;
			}
		}
		free(name);
	}
	archive_read_free(reader);
	if (result == RESULT_SUCCESS && found == 0) result = ERROR_NOT_FIND_FILE;
	return result;
}

/*
 * The command line holds the archive, the destination folder (the word that ends in a
 * separator), the members and switches; unlha32 takes a command word first ("e" or "x"),
 * the others the switch "-x". Every member is written without its folders.
 */
int API()(void *hwnd, const char *command_line, char *output, unsigned int size)
{
	size_t length = strlen(command_line) + 1;
	char *word = malloc(length), *file_name = NULL, *folder = NULL;
	char **members = calloc(length, sizeof(char *));
	int count = 0, extracting = 0, words = 0, quoted, result, i;

	(void)hwnd;
	if (output != NULL && size > 0) output[0] = '\0';
	while (next_word(&command_line, word, length, &quoted)) {
		char *value;
		if (!quoted && word[0] == '-') {
			if (strcmp(word, "-x") == 0) extracting = 1;
			continue;
		}
		value = strdup(word);
		to_slashes(value);
		if (COMMAND_WORD && words++ == 0) {
			extracting = strcmp(value, "e") == 0 || strcmp(value, "x") == 0;
			free(value);
			continue;
		}
		if (file_name == NULL) {
			file_name = value;
		} else if (folder == NULL && value[0] != '\0' && value[strlen(value) - 1] == '/') {
			folder = value;
		} else {
			to_member_name(value);
			members[count++] = value;
		}
	}
	free(word);

	if (!extracting || file_name == NULL) {
		result = ERROR_COMMAND_NAME;
	} else {
		running = 1;
		result = extract(file_name, folder != NULL ? folder : "./", members, count);
		running = 0;
	}
	for (i = 0; i < count; i++) free(members[i]);
	free(members);
	free(file_name);
	free(folder);
	return result;
}

/* ---------------------------------------------------------------- members */

void *API(OpenArchive)(void *hwnd, const char *file_name, unsigned int mode)
{
	struct harc *harc;
	struct archive *reader = open_reader(file_name);

	(void)hwnd;
	(void)mode;
	if (reader == NULL) return NULL;
	harc = calloc(1, sizeof(struct harc));
	harc->reader = reader;
	harc->file_name = strdup(file_name);
	return harc;
}

int API(CloseArchive)(struct harc *harc)
{
	if (harc == NULL) return ERROR_HARC_IS_NOT_OPENED;
	if (harc->reader != NULL) archive_read_free(harc->reader);
	free(harc->file_name);
	free(harc->wild_name);
	free(harc->name);
	free(harc);
	return 0;
}

/* sub_info is not filled: Norvitix reads the member through the Get functions */
int API(FindNext)(struct harc *harc, void *sub_info)
{
	struct archive_entry *entry;
	int status;

	(void)sub_info;
	if (harc == NULL || harc->reader == NULL) return ERROR_HARC_IS_NOT_OPENED;
	free(harc->name);
	harc->name = NULL;
	while ((status = archive_read_next_header(harc->reader, &entry)) == ARCHIVE_OK) {
		char *name = member_name(entry);
		if (wild_match(harc->wild_name, name)) {
			harc->name = name;
			harc->size = (unsigned int)archive_entry_size(entry);
			harc->write_time = (unsigned int)archive_entry_mtime(entry);
			harc->create_time = archive_entry_birthtime_is_set(entry)
				? (unsigned int)archive_entry_birthtime(entry) : harc->write_time;
			return RESULT_SUCCESS;
		}
		free(name);
	}
	return status == ARCHIVE_EOF ? RESULT_FIND_END : ERROR_CANNOT_READ;
}

int API(FindFirst)(struct harc *harc, const char *wild_name, void *sub_info)
{
	if (harc == NULL) return ERROR_HARC_IS_NOT_OPENED;
	if (harc->reader != NULL) archive_read_free(harc->reader);
	harc->reader = open_reader(harc->file_name);
	free(harc->wild_name);
	harc->wild_name = wild_name != NULL ? strdup(wild_name) : NULL;
	if (harc->wild_name != NULL) to_slashes(harc->wild_name);
	return API(FindNext)(harc, sub_info);
}

int API(GetFileName)(struct harc *harc, char *buffer, int size)
{
	if (harc == NULL || harc->name == NULL || size < 1) return ERROR_HARC_IS_NOT_OPENED;
	snprintf(buffer, (size_t)size, "%s", harc->name);
	return 0;
}

unsigned int API(GetOriginalSize)(struct harc *harc)
{
	return harc != NULL && harc->name != NULL ? harc->size : (unsigned int)-1;
}

unsigned int API(GetWriteTime)(struct harc *harc)
{
	return harc != NULL && harc->name != NULL ? harc->write_time : (unsigned int)-1;
}

unsigned int API(GetCreateTime)(struct harc *harc)
{
	return harc != NULL && harc->name != NULL ? harc->create_time : (unsigned int)-1;
}
