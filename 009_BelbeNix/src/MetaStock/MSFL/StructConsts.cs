/*
 * Byte sizes of the MSFL structures as laid out for native calls. MSFL_LIB_KEY_SIZE matches the 24
 * bytes InitMSFL maps.
 */
namespace BelbeNix.MetaStock.MSFL
{

//Constants for structure sizes
    public class StructConsts
    {
        public const int MSFL_SEC_INFO_SIZE = 148;
        public const int MSFL_DIR_STATUS_SIZE = 40;
        public const int MSFL_SEC_IDENTIFIER_SIZE = 44;
        public const int MSFL_LIB_KEY_SIZE = 24;
        public const int MSFL_SEC_UPDATE_SIZE = 148;
        public const int MSFL_ADJ_PRICE_SIZE = 36;
    } //End of class

}
