/*
 * Direction of energy flow: Receive, the zero default, or Send.
 */
using System;

[Serializable]
public enum EnergyFlowState
{
	Receive,
	Send
}
