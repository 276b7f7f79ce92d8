// Stand-in for the Tapjoy plugin's TapjoyEvent (an ad placement event). No event ever occurs.
public class TapjoyEvent
{
}
