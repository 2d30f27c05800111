/*
 * Kinds of social share button: facebook, twitter, mail and like.
 */
using UnityEngine;

public enum SocialButtonType{
	facebook,
	twitter,
	mail,
	like,
}
