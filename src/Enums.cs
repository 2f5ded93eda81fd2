/// <summary>
/// How the ball entered a basket: perfect unless it touched the rim.
/// </summary>
public enum CollisionState { normal, perfect }

public enum Music { mainMenu, inGame }

public enum Sfx { throwBall, score, star, gameOver }

public enum MusicState { stopped, playing, paused }

public enum StoreProduct { starsPackage, removeAds }

public enum PingPongDirection { horizontal, vertical, rightHorizontal, leftHorizontal, upVertical, downVertical }

public enum BasketMovingDirection { horizontal, vertical }
