using System;
using System.ComponentModel;

namespace BelbeNix.MetaStock.MSFL
{
    /// <summary>
    /// Values are bit flags except RAM_DISK, where 10 is REMOVABLE's 2... combined with bit 8, so
    /// test it by equality, not with a bit mask.
    /// </summary>
    public enum DriveTypes
    {
        MSFL_DRIVE_TYPE_UNKNOWN 	= 0,
        MSFL_DRIVE_TYPE_REMOVABLE   = 1,
        MSFL_DRIVE_TYPE_FIXED 	= 2,
        MSFL_DRIVE_TYPE_REMOTE 	= 4,
        MSFL_DRIVE_TYPE_CD_ROM 	= 8,
        MSFL_DRIVE_TYPE_RAM_DISK = 10
    }

    /// <summary>
    /// Which record to keep when two share the same date.
    /// </summary>
    public enum DuplicateModes
    {
        MSFL_DUPLICATE_KEEP_FIRST = 0,
        MSFL_DUPLICATE_KEEP_LAST = 1
    }

    /// <summary>
    /// Status codes returned by the native calls. Zero is success, and every error is negative, so
    /// checks such as "retVal &gt;= 0" depend on that.
    /// </summary>
    public enum Errors
    {
        /* --- MSFL system error/warning codes -1 through -99 ---- */
        MSFL_NO_ERR = 0,					// No error

        /// <summary>
        /// Codes -1 through -99 are system warnings or errors; from -100 down, each range groups
        /// one kind of failure.
        /// </summary>
        MSFL_ERR_LAST_ERROR = -99,		// Last valid error code

        MSFL_ERR_INVALID_FUNCTION_CALL = -100,	// Invalid function call

        MSFL_ERR_UNKNOWN_FIELDS_REQ = -123,		// Unknown data fields requested
        MSFL_ERR_INVALID_FUNC_PARMS = -124,		// Invalid function parameters  
        MSFL_ERR_BUFFER_NOT_ATTACHED = -125,		// Buffer not attached to handle

        MSFL_ERR_RECORD_NOT_FOUND = -142,		// Record not found
        MSFL_ERR_RECORD_OUT_OF_RANGE = -143,		// Record is out of range
        MSFL_ERR_RECORD_IS_A_DUPLICATE = -144,		// Record is a duplicate
        MSFL_ERR_DATE_BEFORE_FIRST_REC = -145,		// Date is before first record
        MSFL_ERR_DATE_AFTER_LAST_REC = -146,		// Date is after last record
        MSFL_ERR_DATA_NOT_SORTED = -147,		// Data not sorted
        MSFL_ERR_DATA_RECORD_NOT_FOUND = -148,		// Data record not found
        MSFL_ERR_DATA_FILE_IS_FULL = -149,		// Data file is full
        /// <summary>
        /// Expected before a write pushes the file past MSFL_MAX_DATA_RECORDS.
        /// </summary>
        MSFL_ERR_ADDING_WOULD_OVERFLOW = -150,		// Adding one record would cause
                                                    //  file to have over maximum
                                                    //  number of allowed records

        /*--- Parameter error codes - 167 through - 199 ---

          NOTE:  The following 6 error messages are usually a result of a programming
                 error in the MSFL.
        */

        MSFL_ERR_INVALID_SECURITY_HANDLE = -167,       // Security handle is incorrect
        /// <summary>
        /// Codes -167 to -175 come from bad arguments passed by the caller, not from the state of
        /// the data.
        /// </summary>
        MSFL_ERR_INVALID_DISPLAY_UNITS = -168,		 // Display unit constant is wrong
        MSFL_ERR_INVALID_RECORDS = -169,		 // Records array is faulty
        MSFL_ERR_INVALID_FIELD_ORDER = -170,		 // Field order is wrong
        MSFL_ERR_INVALID_OPERATOR = -171,		 // Math operator is wrong
        MSFL_ERR_INVALID_PERIODICITY = -172,		 // Periodicity is wrong
        MSFL_ERR_INVALID_INTERVAL = -173,		 // Interval is wrong
        MSFL_ERR_INVALID_TIME = -174,		 // Invalid time
        MSFL_ERR_INVALID_DATE = -175,		 // Invalid date

        MSFL_ERR_SECURITIES_ARE_THE_SAME = -188,	 // Source and target security
                                                     //  handles are the same
        MSFL_ERR_TOO_MANY_COMPOSITES = -189,	// The maximum number of
                                                //  composites allowed for a
                                                //  security has already been
                                                //  reached.
        MSFL_ERR_TOO_MANY_SECURITIES = -190,	// Adding the new security
                                                //  would make the total number
                                                //  of securities greater than
                                                //  the maximum allowed.
        MSFL_ERR_SECURITY_NOT_FOUND = -191, // Requested security not found
        MSFL_ERR_SECURITY_NOT_COMPOSITE = -192, // The symbol specified is
                                                //  not a composite symbol.
        MSFL_ERR_SECURITY_IS_A_COMPOSITE = -193, // Cannot create a composite
                                                 //  of a composite symbol.

        MSFL_ERR_SECURITY_HAS_NO_DATA = -194,	// You may NOT compress a
                                                //  composite when there
                                                //  is no data for the current
                                                //  security.  OR
                                                // When you expand a
                                                //  composite, and there is no
                                                //  data for the new motherbar
                                                //  period.

        MSFL_ERR_SECURITY_HAS_COMPOSITES = -195, // Since creating a composite
                                                 //  based on another
                                                 //  composite is not allowed,
                                                 //  the Composite Creator will
                                                 //  never try to create a
                                                 //  composite for a security
                                                 //  which is a composite
                                                 //  already.

        MSFL_ERR_SECONDARY_SEC_NOT_FOUND = -196, // The specified secondary
                                                 //  security does not exist.

        MSFL_ERR_PRIMARY_SEC_NOT_FOUND = -197,// The specified primary security
                                              //  does not exist.
        MSFL_ERR_DUPLICATE_SECURITY = -198,	// The symbol security or index
                                            //  already exists.
        MSFL_ERR_DUPLICATE_SECURITIES = -199,	// Two securities in the same
                                                //  directory which have the
                                                //  same symbol, exchange, and
                                                //  periodicity exist.	


        /*--- Data format error codes -200 through -224 ---*/
        MSFL_ERR_DIFFERENT_DATA_FORMATS = -200,	// Securities specified do not
                                               //  have the same data format.

        /*--- Symbol error codes -224 through -249 ---*/
        MSFL_ERR_INVALID_SYMBOL = -224,	// Symbol specified is invalid
        /// <summary>
        /// The block headings give overlapping ranges; the listed value is what the library
        /// returns.
        /// </summary>
        MSFL_ERR_INVALID_COMP_SYMBOL = -225,	// Composite symbol specified is
                                             //  invalid.

        /*--- Indicator code files error codes -249 through -274 ---*/
        MSFL_ERR_UNRECOGNIZED_VERSION = -247,	// The informix file version
                                                //  number is not recognized
                                                //  the the SDK.
        MSFL_ERR_FILES_IN_DIR_CHANGED = -248,	// Beginning an update and while
                                                //   resynching, the system finds
                                                //   that MetaStock Explorer has
                                                //   been used on the directory.
        MSFL_ERR_UNABLE_TO_RESYNCH = -249,	// After a system re-boot,
                                                //  MetaStock Explorer was
                                                //  unable to restart the
                                                //  indicator code update.
        MSFL_ERR_ALL_SYMB_NOT_LOADED = -250,	// Not all the securities in the
                                                //  directory could be
                                                //  processed because there
                                                //  are too many.
        MSFL_ERR_UNABLE_TO_WRITE_ALL =  -274,   // Some messages from MetaStock
                                                //  could not be written to the
                                                //  OUTPUT file.
        MSFL_ERR_UNABLE_TO_READ_ALL =   -275,   // Some messages from MetaStock
                                                //  could not be read from the
                                                //  input file. Therefore, some
                                                //  securities will not be
                                                //  created.

        /*--- MetaStock File Error Codes ---*/
        MSFL_ERR_MISC_FILE_ERROR = -292,	 // Miscellaneous file error
                                             //  has occured.

        MSFL_ERR_SEEK_PAST_EOF = -293,	// Attempt to seek past End of File.

        /// <summary>
        /// Codes -292 to -300 are file-level failures, often a retry after freeing the file clears
        /// them.
        /// </summary>
        MSFL_ERR_PERMISSION_DENIED = -294,	 // Permission denied to open a
                                             //  file.

        MSFL_ERR_INVALID_FILE_HANDLE = -295,	 // File handle that was passed in
                                             //  was invalid
        MSFL_ERR_FILE_DOESNT_EXIST = -296,	 // File does not exist

        MSFL_ERR_ERROR_WRITING_FILE = -297, // Error writing file

        MSFL_ERR_ERROR_READING_FILE = -298, // Error reading file

        MSFL_ERR_ERROR_OPENING_FILE = -299, // Error occured while opening a file

        MSFL_ERR_END_OF_FILE = -300,	 // Unexpected end of file,
                                         // or attempt to seek past end of file.

        /*--- Directory Error Codes ---*/
        MSFL_ERR_INVALID_USER = -363,	 // Can't access file with user id tag
                                         //  because originating user is not
                                         //  in the user file.

        MSFL_ERR_USER_ID_ALREADY_IN_DIR = -365,	 // You could not be inserted into
                                                 //  the user table because someone
                                                 //  else was already there.  This
                                                 //  would rarely happen because the
                                                 //  user id is unique and the
                                                 //  table is big enough as long as
                                                 //  someone doesn't hang in the
                                                 //  middle of an operation.

        MSFL_ERR_TOO_MANY_USERS_IN_DIR = -364,	// Too many user ids in the directory.
                                                // Remove user id tags to get
                                                // rid of problem.

        MSFL_ERR_DIR_IS_READ_ONLY = -361,  // Directory is READ-ONLY.  Close it
                                           //  and try re-opening for write ability.

        MSFL_ERR_NON_MSFL_USER_IN_DIR = -362,	// Non-MetaStock Function Library
                                                //  user has directory open.

        MSFL_ERR_DIR_IS_BUSY = -366,	// Directory is busy because another
                                        // application is still accessing it.

        MSFL_ERR_NOT_A_MS_DIR = -367,	// The directory that was specified
                                        //  is not a MetaStock directory.

        MSFL_ERR_ALREADY_A_MS_DIR = -368,	// The directory that was specified
                                             //  is already a MetaStock directory.

        MSFL_ERR_TOO_MANY_DIRS_OPEN = -369,	 // You have attempted to open too
                                             //  many directories for you OS
                                             //  Windows does not complain but
                                             //  DOS can. This restriction is
                                             //  a result of needing to many
                                             //  handles to use DOS files.

        MSFL_ERR_DIR_NOT_OPEN = -370,	// The directory was not open to begin
                                        //	with. to perform whatever operation
                                        //	was specified.

        MSFL_ERR_DIR_ALREADY_OPEN = -371,    // You are trying to open a directory
                                         //  that is already open under a different
                                         //  number.

        MSFL_ERR_UNABLE_TO_CREATE_DIR = -372,	// Unable to create directory for
                                                //  some unknown reason.

        MSFL_ERR_DIR_DOES_NOT_EXIST = -373,	 // The directory could not be found and
                                             //  therefore could not be opened.

        MSFL_ERR_INVALID_DIR = -374,	// This should never happen.

        /// <summary>
        /// Codes from -360 to -375 deal with opening and sharing directories.
        /// </summary>
        MSFL_ERR_INVALID_DRIVE = -375,  // Invalid drive specification

        MSFL_ERR_MAX_FILES_IN_TEMP_DIR = -360,	// Could not write a file to the
                                                //  temp directory because the
                                                //  temp directory file table
                                                //  is full.

        MSFL_ERR_INVALID_TEMP_DIR = -392,    // You tried to close one of MS' temp
                                             //  directories.
        MSFL_ERR_INVALID_USER_ID = -393,	// You're not using the Lovely
                                            //  Copy Protection Device to open
                                            //  a MetaStock directory AND your
                                            //  MetaStock directory WAS created
                                            //  using the LCPD.

        MSFL_ERR_INSUFFICIENT_MEM = -394,	// There is not enough memory to
                                            //  allocate for local storage.

        MSFL_ERR_INSUFFICIENT_FILES = -395,	// You do not have enough
                                            //  files available to
                                            //  run the SDK.

        MSFL_ERR_OS_VER_NOT_SUPPORTED = -397, // Windows version is WAY out of date
                                          //  or rolling your own DOS that
                                          //  does not contain any of the
                                          //  features which we can determine.

        MSFL_ERR_MSFL_CORRUPT = -398, // A bug in our code caused this situation
                                  //  If you could figure out how to get this
                                  //  message on purpose please tell us!!!  :)


        MSFL_ERR_ALREADY_INITIALIZED = -399, // You tried to initialize more than once,
                                         //  either by calling MSFL_Initialization
                                         //  more than once or calling 2 different
                                         //  DLL's.

        MSFL_ERR_NOT_INITIALIZED = -400, // You turned off MSFL already or haven't
                                     //  called MSFL_Initialization yet.


        MSFL_ERR_SHARE_NOT_LOADED = -396,	 // The file sharing protocol necessary
                                             //  to run this library not loaded.

        MSFL_ERR_INVALID_KEY = -380,	// License key is invalid


        /*--- DLL Error Codes ---*/
        MSFL_ERR_DLL_INCOMPATIBLE = -391,	// The specified DLL version is not compatible


        /*--- Network Error Codes ---*/
        MSFL_ERR_NETWORK_ERROR = -340, // General networking error
        /// <summary>
        /// Codes -340 to -350 come from the drive or network beneath the directory.
        /// </summary>
        MSFL_ERR_NOT_SAME_DEVICE = -341,	// Cannot move file between drives
        MSFL_ERR_DISK_IS_FULL = -342,	// Disk is full
        MSFL_ERR_WRITE_PROTECTED = -343,	// Media is write-protected
        MSFL_ERR_UNKNOWN_MEDIA = -344,	// Unknown media type
        MSFL_ERR_SEEK_ERROR = -345,	// Disk seek error
        MSFL_ERR_SECTOR_NOT_FOUND = -346,	// General sector error
        MSFL_ERR_MISC_DISK_ERROR = -347,	// Miscellaneous disk error
        MSFL_ERR_GENERAL_FAILURE = -348,	// General failure -- General Protection Fault
        MSFL_ERR_DRIVE_NOT_READY = -349,	// Drive not ready
        MSFL_ERR_CRC_ERROR = -350,	// If you are a programmer who works with disk devices,
                                    // this is the universal error for any hardware or media failure.
                                    //   exception:  Insufficient Memory  = -394
                                    //
                                    // If you're not in the loop (like a user), this is a CRC error

        /*--- Lock file error codes ---*/
        MSFL_ERR_INVALID_XMASTER_FILE = -355, // Custom file is invalid.
        /// <summary>
        /// Codes -351 to -355 mean one of the directory's control files is damaged.
        /// </summary>
        MSFL_ERR_INVALID_INDEX_FILE = -354,  // Composite index file is invalid
        MSFL_ERR_INVALID_LOCK_FILE = -353, // Lock data file is invalid

        MSFL_ERR_INVALID_SECURITY_FILE = -352,  // Security data file is invalid

        MSFL_ERR_INVALID_USERS_FILE = -351, // User file is invalid

        /*--- Lock error codes ---*/
        MSFL_ERR_IMPROPER_LOCK_TYPE = -319,// The security has already been locked
                                          //  in read-only mode. Therefore it
                                          //  cannot be locked for write.

        MSFL_ERR_SECURITY_NOT_LOCKED = -320, // The security is NOT locked.

        /// <summary>
        /// Codes -319 to -325 come from LockSecurity and UnlockSecurity.
        /// </summary>
        MSFL_ERR_SECURITY_LOCKED = -321,	// The security is already locked.
                                         //  MSFL can lock each security once for
                                         //  non-exclusive append rights
                                         //  or locks a security once for
                                         //  exclusive write rights. THIS ERROR means
                                         //  that the security has already been locked
                                         //  both ways.

        MSFL_ERR_TOO_MANY_SEC_LOCKED = -322, // You can only lock 25
                                             // securities at one time because
                                             // each locked security eats
                                             // one file handle while the lock
                                             // remains intact.
                                             // THIS IS A MAX ALLOWABLE ERROR.
                                             // You can NOT change it by installing
                                             // more files.

        MSFL_ERR_FILE_LOCKED = -323,	// The requested file has been locked
                                    // by some non-MetaStock package.

        MSFL_ERR_INVALID_LOCK_TYPE = -324, // Programming error

        /// <summary>
        /// Also returned when unlocking something that was never locked.
        /// </summary>
        MSFL_ERR_LOCK_VIOLATION = -325,  // You can't lock that portion of the file
                                         // because a) it is already locked or b) you
                                         // tried to unlock something that wasn't
                                         // locked first.

    } //End of enumerator

    /// <summary>
    /// Bit flags: combine them to say which fields a record holds, e.g. date|close|volume = 1+2+4 =
    /// 7.
    /// </summary>
    public enum Fields
    {
        MSFL_DATA_DATE = 1,
        MSFL_DATA_CLOSE = 2,
        MSFL_DATA_VOLUME = 4,
        MSFL_DATA_HIGH = 8,
        MSFL_DATA_LOW = 16,
        MSFL_DATA_OPEN = 32,
        MSFL_DATA_OPENINT = 64,
        MSFL_DATA_TIME = 128
    }

    /// <summary>
    /// How a date lookup resolves when the exact date has no record.
    /// </summary>
    public enum FindModes
    {
        MSFL_FIND_CLOSEST_PREV = 0,
        MSFL_FIND_CLOSEST_NEXT = 1,
        MSFL_FIND_EXACT_MATCH = 2,
        MSFL_FIND_USE_CURRENT_POS = 3
    }
}
