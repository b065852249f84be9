/*
 * Declares stepping back or forward through history, with counts and labels.
 */
using System;

namespace com.obnetia.util
{
	public interface IHistoryPanel
	{
		int backCount();
		bool Back(int step);
		int forwardCount();
		bool Forward(int step);
		String[] forwardHistory();
		String[] backHistory();
	}
}
