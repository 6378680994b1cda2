// Browser functions that the client's interop calls.
window.cookieManager = {
    setCookie: function (key, value, expirationDays) {
        const expires = new Date(Date.now() + expirationDays * 86400000).toUTCString();
        document.cookie = `${key}=${encodeURIComponent(value)}; expires=${expires}; path=/`;
    },
    getCookie: function (key) {
        const cookie = document.cookie.split('; ').find(e => e.startsWith(key + '='));
        return cookie ? decodeURIComponent(cookie.substring(key.length + 1)) : null;
    },
    clearCookie: function (key) {
        document.cookie = `${key}=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/`;
    },
    clearAllCookies: function () {
        document.cookie.split('; ').filter(e => e).forEach(e => cookieManager.clearCookie(e.split('=')[0]));
    }
};

function enterFullscreen(elementId) {
    return document.getElementById(elementId).requestFullscreen();
}

function exitFullscreen() {
    return document.exitFullscreen();
}

function saveTextFile(fileName, content) {
    const link = document.createElement('a');
    link.href = URL.createObjectURL(new Blob([content], { type: 'text/plain' }));
    link.download = fileName;
    link.click();
    URL.revokeObjectURL(link.href);
}

function scrollToElement(elementId) {
    document.getElementById(elementId).scrollIntoView({ behavior: 'smooth' });
}
