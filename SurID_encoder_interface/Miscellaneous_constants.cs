namespace SurID_encoder_interface
{
    /// <summary>
    /// Laser travel spans 84.836 - 2.032 = 82.804 mm in X and 39.116 - 5.08 = 34.036 mm in Y, both
    /// inside the 85.6 x 54 mm card.
    /// </summary>
    static class Miscellaneous_constants
    {
    public const double LASER_MIN_X = 2.032;   // Position, in mm, of the laser spot when read/write position is at the 
                                                //  left (min) edge.
    public const double LASER_MAX_Y = 39.116;  // Position, in mm, of the laser spot when the read/write position is at the 
                                                //  maximum (top) edge.
    public const double LASER_MAX_X = 84.836;   // Position, in mm, of the laser spot when read/write position is at the 
                                                //  right (max) edge.
    public const double LASER_MIN_Y = 5.08;     // Position, in mm, of the laser spot when read/write position is at the 
                                                //  minimum (bottom) edge.
    public const double CARD_LENGTH_MM = 85.6;  //  The length of the card in the motion direction
    public const double CARD_HEIGHT_MM = 54;    //  The height of the card
    }
}
