// Turns the recipients inputs into Tagify tag inputs as they appear; Tagify's own change event reaches Blazor's @bind.
(function () {
    function scan() {
        document.querySelectorAll('input.tagify, input.tagify-form-readonly').forEach(input => {
            if (!input.__tagify) input.__tagify = new Tagify(input, { delimiters: ';' });
        });
    }
    new MutationObserver(scan).observe(document.documentElement, { childList: true, subtree: true });
    document.addEventListener('DOMContentLoaded', scan);
})();
