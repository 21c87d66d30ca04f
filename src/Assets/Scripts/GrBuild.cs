/*
 * Static strings that record details of the build that produced this project, such as its version,
 * type and build tag, for other code to read.
 */
using UnityEngine;

// Auto-generated file
public static class GrBuild {
	public static string kDate = "05/13/2013";
	public static string kTime = "13:09 PST";
	public static string kUser = "builduser";
	public static string kHost = "buildhost.example";
	public static string kType = "89ae6ee2f6f3f47";
	public static string kVersion = "3.8.2";
	public static string kProjectPath = "/Applications/buildAgent/work/89ae6ee2f6f3f47/Assets";
	public static string kBuildtag = "Built locally by builduser";
}
