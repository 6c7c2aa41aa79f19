namespace CLR.MSG
{
    /// <summary>
    /// Command IDs of the messages between the entities and the controller.
    /// </summary>
    public enum MSG_ID
    {
        SET_POSE = 0x3d,            // active, position, rotation: the payload of CLR_Entity's 0x3d
        CTRL_2_ENVOBJ = 0x3e,       // an env entity's report: the payload of CLR_Entity's 0x3e
        BOARD_COLOR = 0x40,         // lamp state, then its on and off colours when flagged
        SET_CAM_POSE = 0x50,        // camera position and the point it looks at
        CAM_INFO = 0x51,            // the point 10 units ahead of the camera
        RESET_SIM = 0x60,           // sent on Ctrl+H
        SETUP_RSC_TERRAIN = 0x70    // must not be 0: CLR_RSC_Field compares an unset command ID of 0
    }
}
