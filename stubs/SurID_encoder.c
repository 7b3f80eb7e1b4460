/* STAND-IN for the SurID encoder's USB driver library (SurID_encoder.dll): this is not the real device.
 * Built into libSurID_encoder.so, where Mono finds it for DllImport("SurID_encoder.dll").
 * A fixed set of drives with numeric serial numbers; Encoder_command keeps the command and its data,
 * Encoder_data fills the buffer from the command, Encoder_status reports a ready first word and echoes
 * the last command, its byte count and its first data word. A drive index out of range, or a command word of 0, fails with CMD_STATUS set. */
#include <stdint.h>
#include <string.h>

typedef struct {
	uint32_t Win32Status;
	uint32_t UsbStatus;
	uint32_t SurIdStatus;
	uint32_t Reserved[6];
} CMD_STATUS;

#define DRIVES 2
#define ERROR_NOT_READY 21           /* Win32: the device is not ready */
#define SURID_NOT_READY_FOR_COMMAND 14
#define STATUS_READY_FOR_CARD 2

static const char *serials[DRIVES] = { "00012345", "00067890" };
static uint16_t last_command[DRIVES][5];
static uint16_t last_bytes[DRIVES];
static uint8_t last_data[DRIVES][0x8000];

static int check(uint8_t drive, CMD_STATUS *status, const uint16_t *command)
{
	memset(status, 0, sizeof(*status));
	if (drive >= DRIVES) {
		status->Win32Status = ERROR_NOT_READY;
		return 1;
	}
	if (command != NULL && command[0] == 0) {
		status->SurIdStatus = SURID_NOT_READY_FOR_COMMAND;
		return 1;
	}
	return 0;
}

int GetNumberOfDrives(CMD_STATUS *status, uint8_t *count)
{
	memset(status, 0, sizeof(*status));
	*count = DRIVES;
	return 0;
}

int GetDriveInfoAtIndex(uint8_t drive, uint8_t *port, uint8_t *hub, uint8_t *serial, uint16_t *flags)
{
	if (drive >= DRIVES)
		return ERROR_NOT_READY;
	strcpy((char *)port, "USB port");
	strcpy((char *)hub, "USB hub");
	memcpy(serial, serials[drive], 8);
	*flags = 1;                      /* bit 0: numeric serial number */
	return 0;
}

int Encoder_command(uint8_t drive, CMD_STATUS *status, uint16_t *command, uint16_t bytes, uint8_t *data)
{
	if (check(drive, status, command))
		return 1;
	memcpy(last_command[drive], command, sizeof(last_command[drive]));
	last_bytes[drive] = bytes;
	memcpy(last_data[drive], data, bytes);
	return 0;
}

int Encoder_data(uint8_t drive, CMD_STATUS *status, uint16_t *command, uint16_t bytes, uint8_t *data)
{
	uint16_t i;
	if (check(drive, status, command))
		return 1;
	memcpy(last_command[drive], command, sizeof(last_command[drive]));
	last_bytes[drive] = bytes;
	for (i = 0; i < bytes; i++)
		data[i] = ((const uint8_t *)command)[i % 10];
	return 0;
}

int Encoder_status(uint8_t drive, CMD_STATUS *status, uint16_t *words)
{
	if (check(drive, status, NULL))
		return 1;
	words[0] = STATUS_READY_FOR_CARD;
	memcpy(&words[1], last_command[drive], sizeof(last_command[drive]));
	words[6] = last_bytes[drive];
	words[7] = (uint16_t)(last_data[drive][0] | (last_data[drive][1] << 8));
	return 0;
}
