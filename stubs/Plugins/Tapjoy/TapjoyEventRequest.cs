// Stand-in for the Tapjoy plugin's TapjoyEventRequest (an action an ad asks for). None is ever made.
public class TapjoyEventRequest
{
}
