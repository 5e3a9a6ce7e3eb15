using UnityEngine;

/// <summary>
/// i[IuWFNg
/// </summary>
public class SoundObject{
/// <summary>
/// XPXf[^
/// </summary>
public enum STATE {
	READY = 0,				//	AceBP
	FADE_IN,				//	tF[hC
	PLAY,					//	Đ
	FADE_OUT,				//	tF[hAEg
	PAUSE,					//	êꎞ~
	FADE2_OUT,				//	F[h
	NUM,
}

private LightSoundManager.SOUND_KIND	m_SoundKind;					//	ciȉBSE
private GameObject			m_Object;						//	I[fBIIuWFNg
private AudioSource			m_AudioSource;					//	I[fBIIuWFNgAudioSource
private STATE				m_State;						//	Ԃ
private STATE				m_PrevState;
private float				m_Volume;						//	{OI{
private float				m_VolumeMax;					//	{ő
private float				m_Pitch;						//	s`
private float				m_FadeTimeMax;					//	
private float				m_FadeTime;						//	eBԁ
private bool				m_OneShotFlag;					//	loopLłȂOneShotオׂ̃tO
private float				m_PlayTime;						//	feBĐԁioneshotgpj
private float				m_TimeLength;					//	oneshogpjanNVzڂȂ₷ł
private	AudioClip			m_Fade2Clip;					//	F[h
private string				m_Key;							//	L[[h

/// <summary>
/// RXgN^
/// </summary>
public SoundObject(){
	Clear();
}

/// <summary>
/// NA
/// </summary>
public void Clear(){
	m_SoundKind				= LightSoundManager.SOUND_KIND.NUM;
	m_Object				= null;
	m_AudioSource			= null;
	m_State					= STATE.READY;
	m_PrevState				= STATE.READY;
	m_Volume				= 0.0f;
	m_VolumeMax				= 0.0f;
 	m_Pitch					= 1.0f;
	m_FadeTime				= 0.0f;
	m_FadeTimeMax			= 0.0f;
	m_OneShotFlag			= false;
	m_PlayTime				= 0.0f;
	m_TimeLength			= 0.0f;
	m_Fade2Clip				= null;
	m_Key					= string.Empty;
}

/// <summary>
/// 
/// Init
/// 
/// </summary>
/// <param name="obj">GameObject obj</param>
public bool	Init( GameObject obj ){
	// fBɎgpĂȂꍇˑ
	if ( m_State != STATE.READY ){
		return false;
	}

	// GameObject NULL
	if ( obj == null ){
		return false;
	}

	// ILiAỎuWFNg
	m_Object = (GameObject)GameObject.Instantiate( obj );

	if ( m_Object == null ){
		return false;
	}

	// I[fBIIuWFNgAudioSource
	m_AudioSource = m_Object.GetComponent< AudioSource >();

	// AudioSourceisݒjɂ
	if ( m_AudioSource == null ){
		return false;
	}

	return true;
}

/// <summary>
/// J
/// </summary>
public void Release(){
	// AceBΏ
	if ( m_AudioSource != null ){
		m_AudioSource.Stop();
		m_AudioSource = null;
	}

	// ILIuWFNg
	if ( m_Object != null ){
		GameObject.Destroy( m_Object );
		m_Object = null;
	}

	// Clear puts the state back to READY, which makes this object available to Init again.
	Clear();
}

/// <summary>
/// nh擾
/// </summary>
public int GetHandle(){
	// A released object returns 0, and a live one returns the instance ID of its copied
	// GameObject.
	if ( m_Object == null ){
		return 0;
	}
	return m_Object.GetInstanceID();
}

/// <summary>
/// Փx~߂
/// </summary>
public void Pause( bool flg ){
	// Pausing saves the state it leaves (a second pause keeps the first one's), so resuming
	// restores it, also for a one-shot, whose source never reports playing.
	if ( flg == true ){
		//gpĂȂꍇԂ͕ύXȂ
		if ( IsReady() == true ){
			return;
		}
		// XVoĂԕۑ
		if ( m_State != STATE.PAUSE ){
			m_PrevState = m_State;
		}
		// Đ
		if ( m_AudioSource.isPlaying == true ){
			// ꎞ~
			m_AudioSource.Pause();
		}

		// tOĂĂȂꍇɂȂ
		SetState(STATE.PAUSE);
	}else{
		// Xg傱ȊO
		if ( m_State != STATE.PAUSE ){
			return;
		}

		// ĂȂꍇĂ
		if ( m_AudioSource.isPlaying == false ){
			m_AudioSource.Play();
			SetState(m_PrevState);
			m_PrevState = STATE.READY;
		}
	}
}

/// <summary>
/// gp\ȏԂǂ
/// </summary>
public bool IsReady(){
	if ( m_State == STATE.READY ){
		return true;
	}
	return false;
}

/// <summary>
/// ReLXgp
/// @kindĂȂBSȂ炿񂸂Kv
/// </summary>
public bool IsSoundKind( LightSoundManager.SOUND_KIND kind ){
	if ( m_SoundKind == kind ){
		// ĂBSȂꍇȂǁB
		return true;
	}

	return false;
}

/// <summary>
/// Đ
/// </summary>
public bool IsSoundName( string str ){
	// xȏĂȂꍇ̓`FbNʕ
	if ( IsReady() == true ){
		return false;
	}
	
	// ƈȊO
	if ( m_Key != str ){
		return false;
	}
	return true;
}

public bool IsPlayCheck( string str , ref float time){
	if(IsReady() == true){
		return false;
	}
	if( m_Key == str){
		time = GetPlayTime();
		return true;
	}
	if(m_Fade2Clip != null && m_Key == str){
		time = GetPlayTime();
		return true;
	}
	return false;
}

public float GetPlayTime(){
	return m_PlayTime;
}

/// <summary>
/// Đ
/// </summary>
public bool Play( LightSoundManager.SOUND_KIND kind , string key , AudioClip clip , float fadeTime , float volume ,bool loop){
	// SEp̃It[vꍇwVlۑ
	m_SoundKind		= kind;

	// 2Do[h
	m_FadeTime		= fadeTime;
	// The fade length is kept so each frame can compute the volume ratio; with a fade of 0.5 s,
	// 0.25 s remaining gives a ratio of 0.5.
	m_FadeTimeMax	= m_FadeTime;
	m_VolumeMax = volume;
	m_Volume = m_VolumeMax;
	// L[AۑBFADE2͕Ȃ킚B
	m_Key = key;

	// f[^

	m_AudioSource.clip = clip;
	m_AudioSource.volume = m_Volume;
	m_AudioSource.pitch = m_Pitch;
	m_AudioSource.loop = loop;

	SetState( STATE.PLAY );

	// 2o^
	if(m_FadeTime > 0.0f){
		m_AudioSource.volume = 0.0f;
		SetState( STATE.FADE_IN );
	}
	// loopIuVLONGEST{loopIłȂꍇ͓OneS
	if(kind == LightSoundManager.SOUND_KIND.MAX_BGM_NUM && loop == false){
		m_OneShotFlag = true;
		m_PlayTime = 0.0f;
		m_TimeLength = clip.length;
		m_AudioSource.PlayOneShot (clip,m_Volume);
	}else{
		m_AudioSource.Play();
	}
	return true;
}

/// <summary>
/// Đ~
/// </summary>
public bool Stop( LightSoundManager.SOUND_KIND kind,float fadeTime ){
	// gp
	if ( IsReady() == true ){
		return false;
	}

	// ReLXgp
	if ( IsSoundKind( kind ) == false ){
		return false;
	}

	// Xgbvꍇʒŗ
	if( fadeTime <= 0.0f ){
		// A zero or negative fade time stops the sound at once and returns this object to READY.
		Release();
		return true;
	}

	// 2Do[h
	m_FadeTime		= fadeTime;
	m_FadeTimeMax	= m_FadeTime;

	// {߂ɔf
	m_VolumeMax		= m_Volume;

	// AEgJn֑JځiłĐsj
	SetState( STATE.FADE_OUT );
	return true;
}

/// <summary>
/// {擾
/// </summary>
public float GetVolume(){
	return m_AudioSource.volume;
}

/// <summary>
/// {ݒ
/// </summary>
public bool SetVolume( float volume ){
	// gp
	if ( IsReady() == true ){
		return false;
	}

	// {ݒ
	m_VolumeMax = volume;
	m_Volume = volume;

	m_AudioSource.volume = m_Volume;
	return true;
}

public bool	SetPitch( float pitch ){
	// gp
	if ( IsReady() == true ){
		return false;
	}
	
	// The pitch is kept within plus or minus 3.0, and out-of-range values are clamped rather than
	// rejected.
	if(pitch > 3.0f){
		pitch = 3.0f;
		if ( Property.debugLog ) Debug.LogWarning( "SetPitch pitch Error!!!" + pitch );
	}
	if(pitch < -3.0f){
		pitch = -3.0f;
		if ( Property.debugLog ) Debug.LogWarning( "SetPitch pitch Error!!!" + pitch );
	}
	
	m_Pitch = pitch;
	m_AudioSource.pitch = m_Pitch;
	
	return true;
}

/// <summary>
/// 2
/// </summary>
public bool Fade2BGM(string str, AudioClip clip , float fadeTime , float volume, LightSoundManager.SOUND_KIND kind ){
	LightSoundManager sound = App.Sound;
	// tF[hԂ0ȉȂ΋ɑGp̍ĐXg bool 鎞
	if( fadeTime <= 0.0f ){
		Release();
		Init( sound.GetAudioSource(kind));
		Play( kind, str, clip, fadeTime , volume , true );
		return true;
	}
		
	// gpȂꍇ or QĐꍇ͓̂V
	if ( IsReady() == true || IsSoundKind( kind ) == false){
		Release();
		Init( sound.GetAudioSource(kind));
		Play( kind, str  , clip, fadeTime , volume , true );
		return true;
	}
		
	// 2Do[h
	m_FadeTime		= fadeTime;
	m_FadeTimeMax	= m_FadeTime;
	m_VolumeMax		= volume;
	m_Fade2Clip		= clip;
	m_Key			= str;
	// Xg
	SetState(STATE.FADE2_OUT);
		
	return true;
}

/// <summary>
/// 
/// XV
/// 
/// </summary>
public void Update(){
	switch( m_State ){
	case STATE.READY:
		break;

	case STATE.FADE_IN:
		ExecFadeIn();
		break;

	case STATE.PLAY:
		ExecPlay();
		break;

	case STATE.FADE_OUT:
		ExecFadeOut();
		break;
	case STATE.FADE2_OUT:
		ExecFade2Out();
		break;
	}
}

/// <summary>
/// xȃI[f[`FbN
/// </summary>
private bool	CheckSound(){

	if(m_OneShotFlag == true){
		if ( m_PlayTime >= m_TimeLength ){
			Release();
			return true;
		}
	}else{
		// A looping source never ends by itself; it is released only through Stop or a fade-out.
		if ( m_AudioSource.loop == false && m_AudioSource.isPlaying == false ){
			// IŃJÉĂ
			Release();
			return true;
		}
	}
	return false;
}

/// <summary>
/// tF[hC
/// </summary>
private void ExecFadeIn(){
	// [`FbN
	if ( CheckSound() ){
		return;
	}
	// tF[hԌZ
	m_FadeTime -= Time.deltaTime;

	if ( m_FadeTime < 0.0f ){
		m_FadeTime = 0.0f;
	}

	// tF[h
	float	volRatio = (m_FadeTimeMax - m_FadeTime) / m_FadeTimeMax;

	m_Volume = m_VolumeMax  * volRatio;
	m_AudioSource.volume = m_Volume;

	// J[
	if ( m_FadeTime <= 0.0f ){
		SetState( STATE.PLAY );
	}
}

/// <summary>
/// Đ
/// </summary>
private void ExecPlay(){
	if(m_OneShotFlag == true){
		m_PlayTime += Time.deltaTime;
		// The elapsed time is capped at the clip length so CheckSound sees the end and releases
		// the object.
		if ( m_PlayTime >= m_TimeLength ){
			m_PlayTime = m_TimeLength;
		}
	}
	// [`FbN
	if ( CheckSound() ){
		return;
	}
}

/// <summary>
/// tF[hAEg
/// </summary>
private void ExecFadeOut(){
	// [`FbN
	if ( CheckSound() ){
		return;
	}

	// tF[
	m_FadeTime -= Time.deltaTime;

	if ( m_FadeTime < 0.0f ){
		m_FadeTime = 0.0f;
	}

	// tF[h
	float	volRatio = m_FadeTime / m_FadeTimeMax;

	m_Volume = m_VolumeMax  * volRatio;

	m_AudioSource.volume = m_Volume;

	// J[
	if ( m_FadeTime <= 0.0f ){
		Release();
	}
}

private void ExecFade2Out(){
	// [`FbN
	if ( CheckSound() ){
		return;
	}

	// tF
	m_FadeTime -= Time.deltaTime;
		
	if ( m_FadeTime < 0.0f ){
		m_FadeTime = 0.0f;
	}

	// tF[h AEg
	float	volRatio = m_FadeTime / m_FadeTimeMax;
	
	m_Volume = m_VolumeMax * volRatio;

	m_AudioSource.volume = m_Volume;

	// J[0ȉ̏ꍇ͓Tobv
	if ( m_FadeTime <= 0.0f ){
		// The new clip fades in over the same length as the fade-out and always loops.
		if(Play(m_SoundKind ,m_Key , m_Fade2Clip , m_FadeTimeMax , m_VolumeMax , true) == false){
			Release();
		}
	}
}

/// <summary>
/// Xg[gݒ
/// </summary>
private void	SetState( STATE state ){
	m_State = state;
}
/// <summary>
/// Acgp[V
/// </summary>
public void SetKind(){
}

}
