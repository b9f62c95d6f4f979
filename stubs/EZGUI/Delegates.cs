// Stand-in for EZ GUI's delegate type: the input delegate a control calls with each pointer event.

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
