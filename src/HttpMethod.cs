/*
 * The request methods HttpClientBuilder can send.
 */
public enum HttpMethod {
	Get,
	Post
}
