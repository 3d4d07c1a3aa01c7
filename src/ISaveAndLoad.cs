/*
 * File access by name, used to persist the config and login text.
 */
using System;

namespace LanbeVik
{
	public interface ISaveAndLoad
	{
		void SaveText(String filename, String text);
		String LoadText(String filename);

	}
}
