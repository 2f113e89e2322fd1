/*
 * Defines three failure kinds; as no values are given, OnTurn, OnTime and OnBomb take 0, 1 and 2
 * in order.
 */
using UnityEngine;

namespace HUDWidget
{
	public enum TypeFail
	{
		OnTurn, //&#1074;&#1099;&#1095;&#1077;&#1088;&#1087;&#1072;&#1085;&#1080;&#1077; &#1093;&#1086;&#1076;&#1086;&#1074;, &#1083;&#1080;&#1073;&#1086; &#1087;&#1077;&#1088;&#1077;&#1085;&#1086;&#1089; &#1085;&#1086;&#1075; &#1074;&#1088;&#1072;&#1075;&#1091;
		OnTime, //&#1074;&#1088;&#1077;&#1084;&#1103;
		OnBomb, //&#1073;&#1086;&#1084;&#1073;&#1072;
	}
}
