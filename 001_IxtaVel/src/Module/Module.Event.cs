/*
 * Declares the Module callback type, which receives one UI_EVENT value.
 */
namespace Module
{
	public delegate void Handler( UI_EVENT ui_event );
}
